/*
 * Result codes for operations; device lookups compare against Success before going on.
 */
namespace WiseDetector.Common.EnumList
{
    public enum FuncResult
    {
        Success,
        Fail,
        Error,
        InvalidArgument,
        DeviceNotFound,
        AlreadyExist,
    }
}
