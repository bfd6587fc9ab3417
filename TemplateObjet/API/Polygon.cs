namespace TemplateObjet.API
{
    /// <summary>
    /// Outline, in points, of a designer object.
    /// </summary>
    public class Polygon
    {
    }
}
