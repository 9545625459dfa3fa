/*
 * Lists five parameter modes, Mode0 to Mode4, with explicit values 0 to 4.
 */
namespace Sybase.Client
{
    internal enum SybaseParameterMode
    {
        Mode0 = 0,
        Mode1 = 1,
        Mode2 = 2,
        Mode3 = 3,
        Mode4 = 4,
    }
}
