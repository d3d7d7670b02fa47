namespace Framework
{
    /// <summary>
    /// 释放接口
    /// </summary>
    public interface IDisposable
    {
        /// <summary>
        /// Separate from System.IDisposable, so implementing it does not allow a using statement.
        /// </summary>
        void Dispose();
    }
}
