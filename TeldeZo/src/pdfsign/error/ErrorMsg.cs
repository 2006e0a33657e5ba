/*
 * Turns an integer error code into a Chinese message for the caller. A single switch picks the
 * text, and any code it does not match falls back to the message set before the switch. The class
 * keeps no state, so any instance gives the same answer for the same code, and calls can come in
 * any order.
 */
using System;

namespace TeldeZo.pdfsign.error
{
    /// <summary>
    /// Holds no fields, so a new instance can be created for each lookup or one instance can be
    /// shared.
    /// </summary>
    class ErrorMsg
    {
        /// <summary>
        /// 根据错误码返回具体错误信息
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        public String GetErrorMsg(int errorCode)
        {
            // This text says the error code is invalid. Codes with no case, such as 0, negative
            // numbers or 9999, never change it, so it is what the method returns for them.
            String errMsg = "错误码无效";
            // Case labels are compared for exact equality and must not repeat. Their order in the
            // source does not affect the result, so a new code can be added anywhere in the
            // switch.
            switch (errorCode)
            {
                // Codes 1001 to 1003 cover the file to be signed: it is missing, cannot be read or
                // written, or cannot be decrypted.
                case 1001:
                    errMsg = "待签章文件不存在"; break;
                case 1002:
                    errMsg = "待签章文件读写失败"; break;
                case 1003:
                    errMsg = "待签章文件解密失败"; break;
                // The 3001 and 3002 cases sit between 1003 and 1009 rather than in numeric order,
                // and the switch still matches them exactly. Both cover writing the file, before
                // or after signing.
                case 3001:
                    errMsg = "待签章文件写入错误"; break;
                case 3002:
                    errMsg = "签章后文件流生成文件失败"; break;
                case 1009:
                    errMsg = "签章信息设置失败"; break;
                case 1010:
                    errMsg = "签章信息未设置，请联系管理员"; break;
                case 1020:
                    errMsg = "文件中添加签章信息失败，请联系管理员"; break;
                case 1021:
                    errMsg = "证书信息获取失败，请联系管理员"; break;
                case 1022:
                    errMsg = "签章区域错误，请联系管理员"; break;
                case 1023:
                    errMsg = "印章图片错误，请联系管理员"; break;
                case 1024:
                    errMsg = "签章页码信息错误，请联系管理员"; break;
                case 1030:
                    errMsg = "添加签名结果失败，请联系管理员"; break;
                case 1031:
                    errMsg = "获取待签章文件HASH失败"; break;
                case 1032:
                    errMsg = "获取签章后的文件流失败"; break;
                case 1035:
                    errMsg = "合并签章信息失败"; break;
                case 1036:
                    errMsg = "合并PDF文件失败"; break;
                // Codes 5100 to 5104 report problems with the caller's parameters: empty input,
                // bad format, or wrong file, certificate or seal details.
                case 5100:
                    errMsg = "参数不能为空"; break;
                case 5101:
                    errMsg = "参数格式不正确，请检查参数格式和数据类型"; break;
                case 5102:
                    errMsg = "参数中文件信息格式错误，请检查参数格式和数据类型"; break;
                case 5103:
                    errMsg = "参数证书信息错误，请检查参数格式和数据类型"; break;
                case 5104:
                    errMsg = "参数印章信息错误，请检查参数格式和数据类型"; break;
                case 5105:
                case 5106:
                case 5107:
                case 5108:
                case 5109:
                case 5123:
                case 5124:
                case 5133:
                case 5134:
                case 5135:
                case 5136:
                case 5137:
                case 5138:
                case 5139:
                case 5143:
                case 5144:
                    break;
                // Codes from 5110 to 5148 mostly report server, certificate, seal and SMS errors.
                // For example, GetErrorMsg(5112) returns the message that the cloud certificate
                // password is wrong.
                case 5110:
                    errMsg = "服务器访问异常，请检查网络是否正常"; break;
                case 5111:
                    errMsg = "云证书账号不存在"; break;
                case 5112:
                    errMsg = "云证书口令错误"; break;
                case 5113:
                    errMsg = "该机器无权限访问此接口，只有通过授权的机器才允许访问"; break;
                case 5114:
                    errMsg = "云证书请求异常，请联系管理员"; break;
                case 5115:
                    errMsg = "印章请求异常，请联系管理员"; break;
                case 5116:
                    errMsg = "用户证书格式错误，请联系管理员"; break;
                case 5117:
                    errMsg = "用户证书不存在，请检查账号"; break;
                case 5118:
                    errMsg = "用户证书没有印章，请检查账号"; break;
                case 5119:
                    errMsg = "服务器通讯其他错误，请联系管理员"; break;
                case 5120:
                    errMsg = "印章格式错误，请联系管理员"; break;
                case 5121:
                    errMsg = "云端签名请求异常，请联系管理员"; break;
                case 5122:
                    errMsg = "签章记录请求异常，请联系管理员"; break;
                case 5125:
                    errMsg = "用户证书证书链验证失败"; break;
                case 5126:
                    errMsg = "证书时间验证失败"; break;
                case 5127:
                    errMsg = "红名单验证失败"; break;
                case 5128:
                    errMsg = "吊销列表验证失败"; break;
                case 5129:
                    errMsg = "手机验证码请求异常，请联系管理员"; break;
                case 5130:
                    errMsg = "手机短信发送失败"; break;
                case 5131:
                    errMsg = "找不到该手机号"; break;
                case 5132:
                    errMsg = "自动生成印章失败，请联系管理员"; break;
                case 5140:
                    errMsg = "服务器类型错误，请联系管理员"; break;
                case 5141:
                    errMsg = "E签宝用户注册参数错误，请检查参数格式"; break;
                case 5142:
                    errMsg = "E签宝用户注册时用户已经存在"; break;
                case 5145:
                    errMsg = "文件中找不到关键字"; break;
                case 5146:
                    errMsg = "审批意见图片生成失败，请检查参数"; break;
                case 5147:
                    errMsg = "印章图片上传时参数错误，请联系管理员"; break;
                case 5148:
                    errMsg = "电子印章数据生成失败，请联系管理员"; break;
                // Codes 8001 to 8012 come from the client side: not yet initialised, conversion,
                // loading, download, upload, user cancel, QR code and watermark errors.
                case 8001:
                    errMsg = "控件客户端未初始化完成，请稍候重试"; break;
                case 8002:
                    errMsg = "转换成PDF文件失败"; break;
                case 8003:
                    errMsg = "文档装载失败，请联系管理员"; break;
                case 8004:
                    errMsg = "文档下载失败，请检查参数"; break;
                case 8005:
                    errMsg = "文件不存在，请检查"; break;
                case 8006:
                    errMsg = "参数格式错误，请检查"; break;
                case 8007:
                    errMsg = "文件上传时接收接口返回非200状态，请检查"; break;
                case 8008:
                    errMsg = "当前中间件中未装载文件，请先装载文件"; break;
                case 8009:
                    errMsg = "用户取消操作"; break;
                case 8010:
                    errMsg = "二维码添加失败，请检查参数"; break;
                case 8011:
                    errMsg = "文件水印添加失败，请检查参数"; break;
                case 8012:
                    errMsg = "水印图片文件不存在"; break;
                // Any unmatched code reaches this branch and leaves errMsg at its initial
                // invalid-code text.
                default:
                    break;
            }
            // The method always returns a non-null string, even for an unknown code, so callers
            // get text back instead of an exception.
            return errMsg;
        }
    }
}
