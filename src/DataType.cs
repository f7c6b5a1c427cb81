namespace ZenviNo
{
    /// <summary>
    /// 链接的输出类型
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// 图像 (HImage)
        /// </summary>
        Image,
        /// <summary>
        /// 参考位置 (List&lt;XYU&gt;)
        /// </summary>
        Position,
    }
}
