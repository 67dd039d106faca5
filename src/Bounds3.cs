/// <summary>
/// Keeps an axis-aligned box as six min/max values of any type, once as a struct passed by value
/// and once as a class passed by reference. Implicit conversions copy all six fields between the
/// two forms.
/// </summary>
public struct bounds3<T>
{
    public T xMin, xMax, yMin, yMax, zMin, zMax;

    public bounds3( T _xMin, T _xMax, T _yMin, T _yMax, T _zMin, T _zMax )
    {
        xMin = _xMin;
        xMax = _xMax;
        yMin = _yMin;
        yMax = _yMax;
        zMin = _zMin;
        zMax = _zMax;
    }
}

public class Bounds3<T>
{
    public T xMin, xMax, yMin, yMax, zMin, zMax;

    public Bounds3( T _xMin, T _xMax, T _yMin, T _yMax, T _zMin, T _zMax )
    {
        xMin = _xMin;
        xMax = _xMax;
        yMin = _yMin;
        yMax = _yMax;
        zMin = _zMin;
        zMax = _zMax;
    }

    /// <summary>
    /// Each conversion builds a new object, so later edits to the result never reach the source,
    /// and the reverse is also true.
    /// </summary>
    public static implicit operator Bounds3<T>( bounds3<T> b ) { return new Bounds3<T>(b.xMin, b.xMax, b.yMin, b.yMax, b.zMin, b.zMax); }
    public static implicit operator bounds3<T>( Bounds3<T> b ) { return new bounds3<T>(b.xMin, b.xMax, b.yMin, b.yMax, b.zMin, b.zMax); }

}
