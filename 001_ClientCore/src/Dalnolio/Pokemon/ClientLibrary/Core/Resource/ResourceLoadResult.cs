/*
 * Reports a resource load as Success, NotFound or Failure.
 */
namespace Dalnolio.Pokemon.ClientLibrary.Core.Resource
{
    /// <summary>
    /// 调用内存检查资源是否下载后的返回结果
    /// </summary>
    public enum ResourceLoadResult
    {
        Success,
        NotFound,
        Failure,

        /// <summary>
        /// These six aliases equal Success, so switch cases cannot list them separately.
        /// </summary>
        Successful = Success,
        Succeed = Success,
        Succeeded = Success,
        Ok = Success,
        Completed = Success,
        NoErrors = Success,
    }
}
