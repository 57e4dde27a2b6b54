/*
 * Plain data holders with no logic: one records a shortcut folder, system name and target version,
 * and two pair a source file name with a target file name, the config variant adding a config type
 * and a path-mode flag.
 */
using System.Windows.Forms;
using System.Management;
using SevenZip;
using NewtonJson = Newtonsoft.Json;
using System.Resources;

namespace Setup
{
    public class SystemInformation
    {
        public string ShortcutFolder { get; set; }

        /// <summary>
        /// 系统为财务还是预算
        /// </summary>
        public string SystemName { get; set; }
        /// <summary>
        /// 升级到哪个版本
        /// </summary>
        public string SystemVersion { get; set; }

    }
    public class BakFileInfo
    {
        /// <summary>
        /// Neither name is checked for null or empty here.
        /// </summary>
        public string Filename { get; set; }
        public string ToFilename { get; set; }
    }
    /// <summary>
    /// 配置文件升级相关实体类
    /// </summary>
    public class BakConfigFileModel
    {
        public string FileName { get; set; }
        public string ToFilename { get; set; }
        public bool isFullPath { get; set; } = false;//FileName,ToFilename是全路径吗?

        public ConfigTypeEnum configType { get; set; }
    }
}
