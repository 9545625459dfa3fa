/*
 * Offers and normalizes the three parameter-mode strings ANSI, BindByOrdinal and BindByName.
 */
namespace MiviTra.Common
{
  using System.ComponentModel.Design.Serialization;

  internal sealed class CommonParameterModeConverter : CommonStringConverter
  {
    public CommonParameterModeConverter() : base(new string[] { "ANSI", "BindByOrdinal", "BindByName"}) 
    {
    }
  }
}
