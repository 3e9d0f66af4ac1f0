/*
 * Creates, loads, saves and deletes attribute templates, and a template can be deleted either by
 * object or by numeric ID.
 */
using Structure.LumSearchDataAccess.DataStructure;

namespace Structure.LumSearchDataAccess
{
    public interface ITemplateManager
    {
        AttributeTemplate CreateTemplate();
        AttributeTemplate LoadTemplate(int id);
        void SaveTemplate(AttributeTemplate template);
        void DeleteTemplate(AttributeTemplate template);
        void DeleteTemplate(int id);
    }
}
