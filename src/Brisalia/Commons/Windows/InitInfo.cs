/*
 * Startup data: the properties provider and the run mode.
 */
using Brisalia.Commons.Config;

namespace Brisalia.Commons.Windows
{
    public struct InitInfo
    {
        public IPropertiesProvider Properties;
        public RunMode RunMode;
    }
}
