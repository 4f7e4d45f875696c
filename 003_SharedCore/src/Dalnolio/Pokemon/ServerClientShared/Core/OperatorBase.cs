/*
 * Holds the static services shared by every operator subclass. CoreSetting and TemplateManager
 * stay null until assigned, while the static constructor installs empty Logger and
 * ActivityEventHolder implementations so those two start non-null.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    public class OperatorBase
    {
        /// <summary>
        /// 核心配置信息的实体
        /// </summary>
        public static ICoreSettingEntity CoreSetting { get; set; }

        public static ITemplateManager TemplateManager { get; set; }

        public static ILogger Logger { get; set; }

        public static IActivityEventHolder ActivityEventHolder { get; set; }

        static OperatorBase()
        {
            Logger = new EmptyLogger();
            ActivityEventHolder = new EmptyActivityEventHolder();
        }
    }
}
