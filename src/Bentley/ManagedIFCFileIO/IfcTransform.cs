namespace Bentley.ManagedIFCFileIO
{
    /// <summary>
    /// The scale between model units and file units, one direction only (see Module1.hl).
    /// </summary>
    public class IfcTransform
    {
        readonly double m_scale;

        public IfcTransform(double scale)
        {
            m_scale = scale;
        }

        public double Apply(double value)
        {
            return value * m_scale;
        }
    }
}
