/*
 * Plain container for one Plug and Play device: text fields for its id, name, description, service
 * and status, plus numeric vendor and product ids and the setup class GUID. All fields are public
 * and are filled by whatever code enumerates devices.
 */
using System;
using System.Runtime.InteropServices;


namespace Zalriza.Common.WinOper
{
    public struct PnPEntityInfo
    {
        /// <summary>
        /// 设备ID
        /// </summary>    
        public string  PNPDeviceID;

        /// <summary>
        /// 信息名称
        /// </summary>
        public string Name;

        /// <summary>
        /// 描述信息
        /// </summary>
        public string  Description;

        /// <summary>
        /// 服务信息
        /// </summary>
        public string  Service;

        /// <summary>
        /// 状态
        /// </summary>
        public string Status;

        /// <summary>
        /// 生产厂家ID
        /// </summary>
        public UInt16 VendorID;

        /// <summary>
        /// 产品ID
        /// </summary>
        public UInt16 ProductID;

        /// <summary>
        /// 类指南
        /// </summary>
        public Guid ClassGuid;
    }

}
