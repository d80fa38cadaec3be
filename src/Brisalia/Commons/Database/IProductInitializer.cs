/*
 * Sets up a product's database, either freshly or by upgrading, using a connection string key and
 * interactive property prompts.
 */
using Brisalia.Commons.Config;

namespace Brisalia.Commons.Database
{
    public interface IProductInitializer
    {
        void FreshInitialize(IInteractivePropertiesProvider interactivePropertiesProvider, string connectionStringKey);
        void Upgrade(IInteractivePropertiesProvider interactivePropertiesProvider, string connectionStringKey);
    }
}
