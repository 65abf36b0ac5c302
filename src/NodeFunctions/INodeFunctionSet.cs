/*
 * Contract for a type that exposes its functions as one untyped object.
 */
namespace QuabeVan.NodeFunctions
{
    public interface INodeFunctionSet
    {
        object Functions();
    }
}
