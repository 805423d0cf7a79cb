namespace CS_Exchange_Coordinate_Points_m003
{
  using Tekla.Structures.Geometry3d;

  /// <summary>
  /// <para>One user coordinate system: its origin and axes, the ids of the custom part and of its X axis beam, and its name</para>
  /// </summary>
  public class UCSData
  {
    public Point origin;
    public Vector vectorX;
    public Vector vectorY;
    public int UCS_ID;
    public int UCS_X_ID;
    public string UCS_X_comment = "";

    /// <summary>
    /// <para>The name in the lists</para>
    /// </summary>
    public string GetFullName()
    {
      if (UCS_ID == constants.GLOBAL_UCS_SYMBOLIC_ID)
        return constants.GLOBAL_UCS_NAME;
      return UCS_X_comment + constants.UNDERSCORE + UCS_ID.ToString();
    }
  }
}
