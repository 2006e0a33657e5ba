/*
 * Declares the managed side of the native seal library ElectronicSeal.dll. It has fixed-layout
 * structs that mirror the library's device, picture, certificate, verification and signature
 * records, and P/Invoke entry points for setup and teardown, device listing, PIN checks, reading
 * certificates, pictures and extension files, digesting, signing and verifying. A helper turns a
 * struct into its raw native bytes. The library's own notes require EPS_Initialize before any
 * other call and EPS_Finalize when work ends. EPS_GetDeviceList outputs a native array of char
 * pointers, the same char* type the device-taking calls expect. EPS_Sign fills an
 * EPS_SIGNATURE_INFO that EPS_VerifySignature later takes back by reference.
 */
using System;
using System.Runtime.InteropServices;

namespace Zalriza.Ga3ESeal
{
    /// <summary>
    /// Holds only nested types and static members, so it keeps no state of its own between calls.
    /// </summary>
    public class Ga3CardApi
    {
        #region structure

        /// <summary>
        /// Sequential layout with Pack = 4 keeps fields in declaration order with at most 4-byte
        /// alignment. Field order, types and every SizeConst must match the native definition, or
        /// the library reads and writes at the wrong offsets.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct EPS_DEVICE_INFO
        {
            public uint dwVersion;                                       //版本号，目前设置为0
            /// <summary>
            /// ByValTStr is an inline character buffer that includes the terminator, so at most 16
            /// characters come back. With the default ANSI character set each character takes one
            /// byte.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
            public string szUID;                                         //设备UID
            /// <summary>
            /// Kept as a raw Int32 flag, so it occupies exactly four bytes in the layout.
            /// </summary>
            public Int32 bPinBoardSupport;                               //PIN码板支持 
            public Int32 bViewSupport;                                   //印章展示支持
        }

        //签章图片信息
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct EPS_PICTURE_INFO
        {
            /// <summary>
            /// EPS_GetPicInfo takes an IntPtr, not a ref to this struct. A caller allocates
            /// Marshal.SizeOf(typeof(EPS_PICTURE_INFO)) bytes, passes that pointer, and reads the
            /// result back with Marshal.PtrToStructure.
            /// </summary>
            public uint dwVersion;                                       //版本号，目前设置位0
            /// <summary>
            /// The picture buffer is always 65535 bytes inline, whatever the actual image size, so
            /// this one field makes the struct larger than 64 KB. Allocate the array at full
            /// SizeConst length before marshaling the struct to native memory.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 0xFFFF)]
            public Byte[] pbPic;                                         //图片内容
            /// <summary>
            /// Only the first dwPicLen bytes of pbPic are image data. For example, a 20000-byte
            /// image leaves bytes 20000 through 65534 unused.
            /// </summary>
            public uint dwPicLen;                                        //图片长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string szPicType;                                     //图片类型
            public uint dwPicWidth;                                      //图片宽度
            public uint dwPicHeight;                                     //图片高度
            /// <summary>
            /// SizeConst 11 leaves room for 10 characters plus the terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
            public string szSealSpec;                                    //印章规格
        }

        /// <summary>
        /// EPS_GetCertInfo fills this struct through a ref parameter, so the marshaler allocates
        /// and copies it in both directions on each call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct EPS_CERT_INFO
        {
            public uint dwVersion;
            /// <summary>
            /// The certificate buffer is a fixed 1500 bytes, and dwCertLen says how much of it is
            /// valid.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1500)]
            public Byte[] pbCert;                                                   //证书数据，文本格式
            public uint dwCertLen;                                                 //证书长度
            /// <summary>
            /// SizeConst 3 holds a two-character value such as "V3" plus its terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
            public string szVersion;                                               //证书版本，e.g. “V3”
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string szSubject;                                               //证书主体机构名
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string szSubjectOrg;                                            //电子印章名
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string szIssuer;                                                //证书发放机构机构名，e.g. ” CetCA For Test”
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string szSerialNumber;                                          //证书序列号，e.g.” 12345678”
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string szAlg;                                                   //证书算法类型，e.g. “SHA1WithRSA”
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
            public string timeStart;                                               //证书生效时间
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
            public string timeEnd;                                                 //证书过期时间
            /// <summary>
            /// The public key has a fixed 64-byte slot and no length field of its own.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public Byte[] pbPubKey;                                                 //公钥
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szSeID;                                                  //印章编号
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
            public string szApprovalCompanyCode;                                   //批准企业CODE：1110
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
            public string szApprovalTime;                                          //批准时间：20141020092625
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public string szProductCompanyCode;                                    //制章企业
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string szSealCertSn;                                            //制章申请码证生成的印章证书序列号
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public string szUserCompanyCode;                                       //申请企业
            /// <summary>
            /// 32 bytes is exactly the size of a SHA-256 digest, which matches the comment's
            /// statement that this holds raw SHA-256 output.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public Byte[] szPicHash;                                               //关键数据HASH值(纯数据SHA256二进制)
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
            public string szBackupStatus;                                          //是否允许备份：Y
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 54)]
            public string szNameID;                                                //印章名称编号：IE.FZS.300.01
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
            public string szStoreType;                                             //印章储存类型：COM
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 23)]
            public string szIndex;                                                 //制章企业印章序列号：151000200002A0000123    
        }

        /// <summary>
        /// Embeds a 0xFFFF-byte picture buffer and five 200-byte reserved blocks, so its native
        /// size is well over 64 KB. A copy of it on the stack or through the marshaler is large.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct EPS_VERIFY_INFO
        {
            public uint dwVersion;                          //版本号，目前设置为0
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string szSealID;                         //印章ID
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string szIssureID;                       //发放印章ID
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 23)]
            public string szSealSerial;                     //印章序列号
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 161)]
            public string szSealName;                       //电子印章名称（根据印章授权，印章名可有多个）
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 121)]
            public string szUserCompanyNameChs;             //使用此印章的申请企业中文名称
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 121)]
            public string szUserCompanyNameEng;             //使用印章企业英文名称,固定用“USER COMPANY”标记
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 121)]
            public string szApprovalCompanyNameChs;         //进行授权管理的企业名称
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 121)]
            public string szProductCompanyNameChs;          //印章制作码产生中心名称
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
            public string szSealTypeCode;                   //印章类型代码
            /// <summary>
            /// SizeConst 9 fits an eight-character YYYYMMDD date plus the terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string szProductDate;                    //印章制作日期(YYYYMMDD)
            /// <summary>
            /// As in EPS_PICTURE_INFO, the picture slot is fixed at 65535 bytes, and only
            /// dwPicCompressLen of them are meaningful.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 0xFFFF)]
            public byte[] pbPicCompress;                    //印章图片(注意图像格式)
            public uint dwPicCompressLen;                  //印章图片大小
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string szPicType;                        //印章图片格式“IMAGE/BMP”或“IMAGE/GIF”或“IMAGE/JPG”
            public uint dwPictureWidth;                    //印章图片大小
            public uint dwPictureHeight;                   //印章图片大小
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2)]
            public string szStateCode;                      //使用印章的申请企业所在省市(国家代码或行政区域代码)
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
            public string szApprovalCompanyCode;            //授权管理印章的企业社会统一代码
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 18)]
            public string szProductCompanyCode;             //印章制作企业社会统一代码
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
            public string szOperator;                       //经办人姓名
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 19)]
            public string szOperatorID;                     //经办人身份证号
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string szApprovalDate;                   //印章授权日期(YYYYMMDD格式)
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
            public string szPersonName;                     //印章归属人/责任人的姓名
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 19)]
            public string szPersonIdentity;                 //印章归属人/责任人的身份证号
            /// <summary>
            /// SizeConst 19 fits the 18-character code plus the terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 19)]
            public string szSocialCredit;                   //申请印章的企业统一社会信用代码,18位数字如有15位代码,需要在末尾添加“000”补成18位
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
            public string szCompanyType;                    //企业类型：CE
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
            public string szSealSpec;                       //印章规格 1表示40mm
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
            public string szDepartment;                     //部门
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
            public string szPosition;                       //职位
            /// <summary>
            /// The five reserved blocks are each 200 raw bytes with no length field, so their
            /// contents are passed through untouched.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 200)]
            public byte[] pbExtension1;                     //预留字段1
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 200)]
            public byte[] pbExtension2;                     //预留字段2
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 200)]
            public byte[] pbExtension3;                     //预留字段3
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 200)]
            public byte[] pbExtension4;                     //预留字段4
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 200)]
            public byte[] pbExtension5;                     //预留字段5
        }

        /// <summary>
        /// Pack = 1 removes all alignment padding. Every field after dwVersion is a byte array or a
        /// single-byte ANSI string, so the offsets run 0, 4, 204, 236, 492, 1992, 2004, 2068 and
        /// 2168, and Marshal.SizeOf gives 3668 bytes. The native record must use the same packing.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct EPS_SIGNATURE_INFO
        {
            /// <summary>
            /// The same struct instance passes from EPS_Sign to EPS_VerifySignature, so every field
            /// written by signing has to reach verification unchanged.
            /// </summary>
            public uint dwVersion;            //版本号，目前设置为0
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 200)]
            public byte[] szSealData;         //拓展数据，电子印章核心数据，签名后无法解析得到，用于校验电子印章数据完整性的
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] pbOrignDataHash;    //原始数据HASH值
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] pbDocAttr;         //文档原始属性
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1500)]
            public byte[] pbSignCert;        //签名者证书，DER编码的X509证书
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string szAlg;              //签名算法标识
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] pbSign1;            //签名值1
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
            public string szTime;             //签名时间
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1500)]
            public byte[] pbSign2;            //签名值2
        }

        #endregion structure

        #region Static function

        // 使用电子印章前，必须首先调用本函数执行初始化 
        [DllImport("ElectronicSeal.dll")]
        public static extern UInt32 EPS_Initialize(uint dwFlags);

        // 执行应用释放前的清理工作
        [DllImport("ElectronicSeal.dll")]
        public static extern UInt32 EPS_Finalize(uint dwFlags);

        //	获取设备列表，设置  	
        //	pszDeviceList			设备列表
        //	pdwDeviceCount			设备数量
        //	返回值					成功返回EPS_SUCCESS不成功返回其他值

        [DllImport("ElectronicSeal.dll")]
        public static extern unsafe UInt32 EPS_GetDeviceList(char*** pszDeviceList, ref uint pdwDeviceCount, uint dwFlags);

        // 获取指定安全载体的设备信息，包括设备的UID
        [DllImport("ElectronicSeal.dll")]
        public static extern unsafe UInt32 EPS_GetDeviceInfo(char* szDevice, ref EPS_DEVICE_INFO pInfo, uint dwFlags);

        // 验证设备PIN码，pdwRetryNum 输出剩余重试次数
        [DllImport("ElectronicSeal.dll")]
        public static extern unsafe UInt32 EPS_VerifyPIN(char* szDevice, string szPIN, uint* pdwRetryNum, uint dwFlags);

        // 获取安全载体中签章图片
        [DllImport("ElectronicSeal.dll")]
        public static extern unsafe UInt32 EPS_GetPicInfo(char* szDevice, System.IntPtr pInfo, uint dwFlags);

        //	生成签名原文摘要数据附加值。
        //	pbToHashData			输入，HASH数据
        //	dwToHashDataLen			输入，HASH数据长度
        //	pbDigestValue			输入，HASH摘要计算得到的摘要值
        //	pdwDigestValueLen		输入，摘要的长度
        //	pCertInfo				输出，输出印章信息，印章信息生成算法如下：b64(UTF-8(JSON.stringify(印章信息结构,null,"\t"))),详见 6.18.7“印章信息结构定义”
        //	pbDocAttr				输出，编码方式为GB2312编码后的电子印章ID：印章编号（12位字符）+用户单位名称编码(2位,用户企业四级码,行政区域)+ ICP 备案号 + “E” + 签名时间（14 位）+ 保留字段+“0000”（3 位）
        //	dwFlags					输入，默认值为 0
        //	返回值					成功返回EPS_SUCCESS不成功返回其他值
        [DllImport("ElectronicSeal.dll")]
        public static unsafe extern UInt32 EPS_Digest(byte[] pbToHashData, uint dwToHashDataLen, byte[] pbDigestValue, uint* pdwDigestValueLen, System.IntPtr pCertInfo, string pbDocAttr, uint dwFlags);

        //	使用安全载体中保存的 SM2 格式签名证书和印章图片对指定的数据进行数字印章签名操作。
        //	szTimeStampUrl			输入，时间戳函数接口，NULL 不请求时间戳
        //	szDevice				输入，设备标识如果为NULL，则由德昂默认衣服选择设备，函数返回时，将使用的设备标识输出
        //	pbDoc					输入，需要签名的原文
        //	dwDocLen				输入，原文长度
        //	pbDocAttr				输入，编码方式为 GB2312 编码后的电子印章 ID： 印章编号（12位字符）+用户单位名称编码(2 位,用户企业四级码,行政区域)+ICP 备案号+”E”+签名时间（14 位）+ 保留字段+“0000”（3 位）
        //	pInfo					输出，签章结果信息
        //	GetProgRateCB			输入，进度回调函数
        //	lpParam					输入，进度回调函数参数
        //	dwFlags					输入，标记– 0:默认（如果印章中存在网址，则进行网址验证）– 1:不进行网址验证
        [DllImport("ElectronicSeal.dll")]
        public static unsafe extern UInt32 EPS_Sign(string szTimeStampUrl, char* szDevice, byte[] pbDoc, uint dwDocLen, string pbDocAttr, ref EPS_SIGNATURE_INFO pInfo, IntPtr GetProgRateCB, IntPtr lpParam /*LPVOID*/, uint dwFlags);

        // 验证数字印章签名结果数据
        [DllImport("ElectronicSeal.dll")]
        public static unsafe extern UInt32 EPS_VerifySignature(ref EPS_SIGNATURE_INFO pInfo, int* pbIsVerifySuccess, IntPtr GetProgRateCB, IntPtr lpParam, uint dwFlags);

        // 获取安全载体中的证书
        [DllImport("ElectronicSeal.dll")]
        public static unsafe extern UInt32 EPS_GetCertInfo(char* szDevice, ref EPS_CERT_INFO pInfo, uint dwFlags);

        // 电子印章网上辨识
        [DllImport("ElectronicSeal.dll")]
        public static unsafe extern UInt32 EPS_SealVerify(string szVerifyUrl, char* szDevice, IntPtr pInfo, ref int pbIsVerifySuccess, IntPtr GetProgRateCB, IntPtr lpParam, uint dwFlags);

        //读取安全载体中指定编号的扩展文件
        [DllImport("ElectronicSeal.dll")]
        public static unsafe extern UInt32 EPS_ReadExtFile(char* szDevice, uint dwFile, uint dwOffset, Byte[] pbData, uint dwReadLen, uint dwFlags);

        /// <summary>
        /// memcmp from the C runtime compares the first count bytes of both arrays and gives zero
        /// when they are equal. It does no bounds checking, so both arrays must hold at least count
        /// bytes.
        /// </summary>
        public static IntPtr memcmp(Byte[] b1, Byte[] b2, IntPtr count)
        {
            return (IntPtr)memcmpNative(b1, b2, count);
        }

        [DllImport("msvcrt.dll", EntryPoint = "memcmp", CallingConvention = CallingConvention.Cdecl)]
        private static extern int memcmpNative(Byte[] b1, Byte[] b2, IntPtr count);

        // 字符串显示
        public static string EPS_GetLastErrString(uint dwError)
        {
            return Marshal.PtrToStringAnsi(EPS_GetLastErrStringPtr(dwError));
        }

        [DllImport("ElectronicSeal.dll", EntryPoint = "EPS_GetLastErrString")]
        private static extern IntPtr EPS_GetLastErrStringPtr(uint dwError);

        #endregion Static function

        #region C#类实例转字符数组
        /// <summary>
        /// Produces the native byte image of a boxed struct. The size comes from Marshal.SizeOf,
        /// the struct is marshaled into a temporary unmanaged block, the block is copied into a
        /// managed array, and the block is always freed. For EPS_SIGNATURE_INFO the result is a
        /// 3668-byte array. A null argument makes Marshal.SizeOf throw before any memory is
        /// allocated.
        /// </summary>
        public static byte[] Struct2Bytes(object structObj)
        {
            // This is the unmanaged size from the layout attributes, not the managed object size,
            // so it includes every fixed buffer in full.
            int size = Marshal.SizeOf(structObj);
            // AllocHGlobal does not zero the block. In a Pack = 1 struct such as
            // EPS_SIGNATURE_INFO every byte belongs to a field and is written by StructureToPtr.
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                // fDeleteOld is false because the block is fresh. Passing true would make the
                // marshaler try to release whatever uninitialized contents the block held.
                Marshal.StructureToPtr(structObj, buffer, false);
                byte[] bytes = new byte[size];
                // The bytes must be copied out before the finally block frees the unmanaged memory
                // they live in.
                Marshal.Copy(buffer, bytes, 0, size);
                return bytes;
            }
            finally
            {
                // Runs even when StructureToPtr throws, for example on an embedded array whose
                // length does not match its SizeConst, so the block never leaks.
                Marshal.FreeHGlobal(buffer);
            }
        }
        #endregion

    }
}
