namespace Setup
{
    /// <summary>
    /// 配置文件类型, the type of BakConfigFileModel.configType.
    /// </summary>
    public enum ConfigTypeEnum
    {
    }
}
