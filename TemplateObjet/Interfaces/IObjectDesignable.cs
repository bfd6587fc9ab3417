/*
 * Declares getting and setting an object's bounds in points, plus its orientation and polygon
 * outline.
 */
using System.Drawing;
using TemplateObjet.API;

namespace TemplateObjet.Interfaces
{
    public interface IObjectDesignable
    {
        void SetBoundsInPoint(RectangleF NewBound);
        RectangleF GetBoundsInPoint();
        float GetOrientation();

        Polygon GetPolygonInPoint();

    }
}
