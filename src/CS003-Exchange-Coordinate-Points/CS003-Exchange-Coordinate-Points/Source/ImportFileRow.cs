namespace CS_Exchange_Coordinate_Points_m003
{
  using Tekla.Structures.Geometry3d;

  /// <summary>
  /// <para>One point of an import file: its CP name, its position and its eight UDAs</para>
  /// </summary>
  public class ImportFileRow
  {
    public string cpName;
    public Point origin;
    public string uda1, uda2, uda3, uda4, uda5, uda6, uda7, uda8;
  }
}
