/*
 * Keeps a connection and its XA transaction together so both travel as one object; it only stores
 * and returns the two references given at construction.
 */
namespace JalroNia.Oracle;

sealed internal class OracleXaContext
{
    private OracleConnection _connection;
    private OracleXaTransaction _transaction;

    internal OracleXaContext (OracleConnection connection, OracleXaTransaction transaction)
    {
        _connection = connection;
        _transaction = transaction;
    }

    internal OracleConnection GetConnection ()
    {
        return _connection;
    }

    internal OracleXaTransaction GetXaTransaction ()
    {
        return _transaction;
    }
}
