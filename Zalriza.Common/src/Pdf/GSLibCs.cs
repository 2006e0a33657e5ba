using System;

namespace Zalriza.Common.Pdf
{
    /// <summary>
    /// GhostScript的相关版本信息
    /// </summary>
    public struct GhostScriptRevision
    {
        /// <summary>
        /// 产品信息
        /// </summary>
        public string ProductInformation;

        /// <summary>
        /// 版权信息
        /// </summary>
        public string CopyrightInformations;

        /// <summary>
        /// 版本
        /// </summary>
        public int intRevision;

        /// <summary>
        /// 版本日期
        /// </summary>
        public int intRevisionDate;
    }

    public delegate int StdioCallBack(IntPtr handle, IntPtr strptr, int count);


    /// <summary>
    /// GhostScript的相关版本信息传递结构体
    /// </summary>
    struct GS_Revision
    {
        //指向字符串
        public IntPtr strProduct;

        //指向字符串
        public IntPtr strCopyright;

        /// <summary>
        /// 版本号
        /// </summary>
        public int intRevision;
        /// <summary>
        /// 版本日期
        /// </summary>
        public int intRevisionDate;
    }

}
