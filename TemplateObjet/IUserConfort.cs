/*
 * Declares read-only access to an object's UserConfort preference store.
 */
namespace TemplateObjet
{
    public interface IUserConfort
    {
        UserConfort UserConfort { get; }
    }
}
