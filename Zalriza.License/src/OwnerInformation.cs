/*
 * Holds the six descriptive owner fields of a licence and copies them to and from UserInfo. The
 * serial number is not among these fields, so a round trip through ToUserInfo leaves SerialID
 * unset.
 */
using System;

namespace Zalriza.License
{
    /// <summary>
    /// 一些单位信息
    /// </summary>
    [Serializable]
    public class OwnerInformation
    {
        public String UserId { get; set; }
        public String UserName { get; set; }
        public String Company { get; set; }
        public String Position { get; set; }
        public String Direction { get; set; }
        public String ExtraInfo { get; set; }

        /// <summary>
        /// Overwrites all six fields, including with nulls, and returns the same instance so
        /// callers can chain the call.
        /// </summary>
        public OwnerInformation FromUserInfo(UserInfo userInfo)
        {
            UserId = userInfo.UserID;
            UserName = userInfo.UserName;
            Company = userInfo.Company;
            Position = userInfo.Position;
            Direction = userInfo.Direction;
            ExtraInfo = userInfo.ExtraInfo;
            return this;
        }

        public static OwnerInformation FromUserInfoS(UserInfo userInfo)
        {
            return new OwnerInformation().FromUserInfo(userInfo);
        }

        /// <summary>
        /// A new UserInfo is built on every call, so GxLicence.UserInfo returns a fresh object each
        /// time it is read.
        /// </summary>
        public UserInfo ToUserInfo()
        {
            return new UserInfo()
                {
                    UserID = UserId,
                    UserName = UserName,
                    Company = Company,
                    Position = Position,
                    Direction = Direction,
                    ExtraInfo = ExtraInfo
                };
        }
    }
}
