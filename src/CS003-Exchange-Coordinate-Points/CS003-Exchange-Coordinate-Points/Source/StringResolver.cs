/*
 * Gives the program's title or version text for a numeric id; any other id gives an empty string.
 */
namespace CS_Exchange_Coordinate_Points_m003
{
  /// <summary>
  /// <para>The program's string table</para>
  /// </summary>
  public static class StringResolver
  {
    public static string ResolveString(int id)
    {
      switch (id)
      {
        case 18796: return "CS003 Exchange Coordinate Points";
        case 21782: return "1.0";
        default: return "";
      }
    }
  }
}
