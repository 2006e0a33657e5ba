/*
 * Option enums for file and HTTP helpers: what to do when a target file exists, which HTTP verb to
 * use, how post data is supplied, and in what form cookies and results come back. Each member has
 * an explicit value starting at 0, so a value stored as an integer keeps its meaning.
 */
namespace Zalriza.Common
{
    /// <summary>
    /// 文件已存在时的处理方式
    /// </summary>
    public enum FileExistsAction
    {
        Overwrite = 0,
        Append = 1,
        Cancel = 2
    }

    /// <summary>
    /// Http请求方式
    /// </summary>
    public enum HttpVerb
    {
        GET = 0,
        POST = 1,
        HEAD = 2
    }

    /// <summary>
    /// Post数据类型
    /// </summary>
    public enum PostDataType
    {
        String = 0,
        Byte = 1,
        FilePath = 2
    }

    /// <summary>
    /// Cookie返回类型
    /// </summary>
    public enum ResultCookieType
    {
        String = 0,
        CookieCollection = 1
    }

    /// <summary>
    /// 返回数据类型
    /// </summary>
    public enum ResultType
    {
        String = 0,
        Byte = 1
    }
}
