namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// A row of template data, found by its id.
    /// </summary>
    public interface ITemplate
    {
        /// <summary>
        /// The key passed to FindTemplateFromCache as templateId.
        /// </summary>
        string Id { get; }
    }

    /// <summary>
    /// Where the shared rules look templates up.
    /// </summary>
    public interface ITemplateManager
    {
        /// <summary>
        /// T must be a reference type implementing ITemplate.
        /// </summary>
        T FindTemplateFromCache<T>(string templateId) where T : class, ITemplate;
    }
}
