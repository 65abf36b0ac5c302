namespace Prodigysoft.Data.Adapters
{
    /// <summary>
    /// Converts between a stored row (TData) and its business object (TPresentation).
    /// </summary>
    public interface IDataAdapter<TData, TPresentation>
    {
        TPresentation ConvertToPresentation(TData dataObj);

        /// <summary>
        /// Copies the business object's fields onto a row that is already tracked.
        /// </summary>
        void UpdateToDataObj(TPresentation presentationObject, ref TData dataObj);

        TData ConverttoDataObject(TPresentation presentationObject);
    }
}
