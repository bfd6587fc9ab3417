/*
 * Declares one method that receives a UserConfort preferences object to apply.
 */
namespace TemplateObjet
{
    public interface IUpdateIU
    {
        void UpdateIU(UserConfort UserConfort);
    }
}
