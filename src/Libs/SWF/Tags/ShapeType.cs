/*
 * Shape tag variants numbered zero to three in declared order, with None last.
 */
namespace Zenvatix.Libs.SWF.Tags
{
    public enum ShapeType
    {
        Shape, Shape2, Shape3, None
    }
}
