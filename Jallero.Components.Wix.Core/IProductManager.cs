/*
 * Declares the four lifecycle operations on a product: install, repair, uninstall and upgrade.
 */
namespace Jallero.Components.Wix.Core
{
    public interface IProductManager
    {
        void Install();
        void Repair();
        void Uninstall();
        void Upgrade();
    }
}
