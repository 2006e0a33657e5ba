/*
 * Serializable record of one user's registration: six string auto-properties and a byte-array
 * serial number. None of them is validated or given a default, so any of them may be null.
 */
using System;

namespace Zalriza.License
{
    /// <summary>
    /// 用户注册信息（保存在UKEY中，RegisterInformationV2 的基类）
    /// </summary>
    [Serializable]
    public class UserInfo
    {
        public String UserID { get; set; }
        public String UserName { get; set; }
        public String Company { get; set; }
        public String Position { get; set; }
        public String Direction { get; set; }
        public String ExtraInfo { get; set; }

        /// <summary>
        /// UKEY序列号（UTF-8 字节）
        /// </summary>
        public Byte[] SerialID { get; set; }
    }
}
