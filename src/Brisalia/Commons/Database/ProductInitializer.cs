/*
 * Leaves both IProductInitializer steps, FreshInitialize and Upgrade, abstract, so each subclass
 * implements both.
 */
namespace Brisalia.Commons.Database
{
    public abstract class ProductInitializer : IProductInitializer
    {
        public abstract void FreshInitialize(IInteractivePropertiesProvider interactivePropertiesProvider, string connectionStringKey);
        public abstract void Upgrade(IInteractivePropertiesProvider interactivePropertiesProvider, string connectionStringKey);
    }
}
