/*
 * Renders a template, chosen by id, with a context object into a writer or to a string.
 */
namespace Brisalia.Commons.Format
{
    public interface ITemplateRenderer
    {
        void RenderTemplateToWriter(System.IO.TextWriter output, string templateId, object context);
        string RenderTemplateToString(string templateId, object context);
    }
}
