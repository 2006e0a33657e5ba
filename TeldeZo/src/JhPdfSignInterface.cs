using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using JhPdfSignLib;
using Newtonsoft.Json.Linq;
using TeldeZo.pdfsign.error;
using System.Timers;

namespace TeldeZo
{
    [Guid("CB4645BF-50FB-417B-9870-A88C6C4C8A9F")]
    public interface JhPdfSignInterface
    {
        /// <summary>
        /// 单PDF签章接口（动态印章、签字笔迹和手写签名）
        /// </summary>
        /// <param name="signParams">
        /// 参数说明见JSON格式的详细示例
        /// </param>
        /// <returns>
        /// 成功：返回签章后的文件地址及名称
        /// 失败：返回错误状态码及具体错误信息
        /// </returns>
        [DispId(1)]
        String CloudSign(String signParams);

        /// <summary>
        /// 设置签章服务器参数
        /// </summary>
        /// <param name="serverHost">
        /// 服务器IP地址或域名
        /// </param>
        /// <param name="port">
        /// 服务器端口
        /// </param>
        /// <returns>
        /// 成功：返回0
        /// 失败：返回错误状态码及具体错误信息
        /// </returns>
        [DispId(2)]
        int SetRemoteServer(String serverHost, int port);

        /// <summary>
        /// 单PDF签章接口（密码验证方式）
        /// </summary>
        /// <param name="mobile">
        /// 手机号
        /// </param>
        /// <returns>
        /// 成功：返回0
        /// 失败：返回错误状态码及具体错误信息
        /// </returns>
        [DispId(3)]
        int SendSignPwd(String mobile);

        /// <summary>
        /// 根据关键字在PDF文件中查找该关键字的坐标
        /// </summary>
        /// <param name="fileName">
        /// PDF文件地址
        /// </param>
        /// <param name="keyword">
        /// 关键字
        /// </param>
        /// <returns>
        /// 成功：返回JSON格式的，签章页的坐标信息
        ///          (included,page,tagX,tagY)
        /// 失败：返回false
        /// </returns>
        [DispId(5)]
        String SearchKeyword(String fileName, String keyword);

        /// <summary>
        /// 单PDF签章接口(审批模式)
        /// </summary>
        /// <param name="signParams">
        /// 参数说明见JSON格式的详细示例
        /// </param>
        /// <returns>
        /// 成功：返回签章后的文件地址及名称
        ///           返回证书验证结果：1 成功；2 证书被吊销；3 证书不在红名单中
        /// 失败：返回错误状态码及具体错误信息
        /// </returns>
        [DispId(6)]
        String CloudApprove(String signParams);

        /// <summary>
        /// 设置签章账号参数
        /// </summary>
        /// <param name="account">
        /// 签章账号,一般为手机号或登录名
        /// </param>
        /// <param name="password">
        /// 如果登录时没有手机验证码环节，则password=签章口令
        /// 反之；不用传此参数
        /// </param>
        /// <returns>
        /// 成功：返回0
        /// 失败：返回错误状态码及具体错误信息
        /// </returns>
        [DispId(7)]
        int SetAppAccount(String account, String password);

        /// <summary>
        /// 设置签章项目
        /// </summary>
        /// <param name="projectFlag">
        /// GASeal,Caopu,SESeal,YGC,CopyRight
        /// </param>
        [DispId(8)]
        int SetSignProject(String projectFlag);

        /// <summary>
        /// 获取签名者或签章单位的信息
        /// </summary>
        /// <param name="filePath">
        /// 待查询的签章文件路径
        /// </param>
        /// <returns>
        /// 成功：返回1-签名者或签章单位的信息
        /// 失败：返回错误状态码及具体错误信息
        /// </returns>
        [DispId(9)]
        String SignatureInfo(String filePath);

        /// <summary>
        /// 将Word文档转成PDF格式文件
        /// </summary>
        /// <param name="srcFilePath">
        /// Word文档在磁盘上的位置
        /// </param>
        /// <param name="dstFilePath">
        /// 转成PDF格式文件在磁盘上的存储地址
        /// </param>
        /// <returns>
        /// 成功：返回1
        /// 失败：返回错误状态码及具体错误信息
        /// </returns>
        [DispId(10)]
        int ConvertWordToPdf(String srcFilePath, String dstFilePath);

        /// <summary>
        /// 返回签名相关的错误信息
        /// </summary>
        [DispId(11)]
        string GetErrorMsg(int errorCode);

        /// <summary>
        /// 调用模板，填充数据、生成PDF文档
        /// </summary>
        /// <param name="templatePath">
        /// 文档模板地址（模板文件.pta及图片）
        /// </param>
        /// <param name="data">
        /// 填充到文档模板中的数据
        /// </param>
        /// <param name="outPath">
        /// 生成PDF文件的地址（如"c:/out.pdf"）
        /// </param>
        /// <returns>
        /// 成功：返回0
        /// 失败：返回错误状态码及具体错误信息
        /// </returns>
        [DispId(12)]
        int Convert2PDFJson(String templatePath, String data, String outPath);

        /// <summary>
        /// 设置时间戳服务器
        /// </summary>
        [DispId(13)]
        int SetTimestamp(String tsurl);

        /// <summary>
        /// 调用UsbKey进行签章操作
        /// </summary>
        /// <param name="signParams">
        /// 参数说明见JSON格式的详细示例
        /// </param>
        /// <returns>
        /// 成功：返回0
        /// 失败：返回错误状态码及具体错误信息
        /// </returns>
        [DispId(14)]
        string UsbKeySign(string signParams);

        /// <summary>
        /// UsbKey签名时，计算hash，返回hash的字节数组
        /// </summary>
        /// <param name="alg">
        /// 签名算法(SHA1withRSA、SHA256withRSA、SM2WithSM3)
        /// </param>
        /// <param name="pubCert">
        /// 证书
        /// </param>
        /// <param name="sourceData">
        /// 待签章的文件包解压出来的原始文件
        /// </param>
        /// <returns>
        /// 成功：返回hash的字节数组
        /// 失败：返回错误状态码及具体错误信息
        /// </returns>
        [DispId(15)]
        byte[] ComputeDigestHash(string alg, Byte[] pubCert, Byte[] sourceData);

        /// <summary>
        /// UsbKey签名时，获取签名属性Der编码字节数组
        /// </summary>
        /// <param name="rawData">
        /// rawData签名字段
        /// </param>
        /// <param name="hash">
        /// 计算出来的hash值
        /// </param>
        /// <param name="now">
        /// 时间
        /// </param>
        /// <returns>
        /// 成功：返回签名属性Der编码字节数组
        /// 失败：返回错误状态码及具体错误信息
        /// </returns>
        [DispId(16)]
        byte[] GetSignAttrDer(byte[] rawData, byte[] hash, DateTime now);

        /// <summary>
        /// 文档添加二维码图片
        /// </summary>
        /// <param name="filePath">
        /// PDF文件地址
        /// </param>
        /// <param name="filePwd">
        /// PDF文件密码
        /// </param>
        /// <param name="text">
        /// 二维码文本
        /// </param>
        /// <param name="page">
        /// 添加二维码的页码(从0开始)
        /// </param>
        /// <param name="posX">
        /// 添加二维码的坐标
        /// </param>
        /// <param name="xrefId">
        /// 二维码对象id
        /// </param>
        /// <returns>
        /// 成功：返回二维码对象id
        /// 失败：返回错误状态码及具体错误信息
        /// </returns>
        [DispId(17)]
        String AddQRCode(string filePath, string filePwd, String text, int page, float posX, float posY, int xrefId);

        /// <summary>
        /// 删除签章
        /// </summary>
        /// <param name="filePath">
        /// PDF文件地址
        /// </param>
        /// <param name="filePwd">
        /// PDF文件密码
        /// </param>
        /// <param name="xrefId">
        /// 添加签章的id(初次添加为0，此后出现-1，-2等小于0的数字)
        /// </param>
        [DispId(18)]
        int DeleteSignature(String filePath, String filePwd, int xrefId);

        /// <summary>
        /// 查询指定id的签章是否存在
        /// </summary>
        /// <param name="filePath">
        /// PDF文件地址
        /// </param>
        /// <param name="filePwd">
        /// PDF文件密码
        /// </param>
        /// <param name="xrefId">
        /// 查询签章的id
        /// </param>
        /// <returns>
        /// 签章存在：返回1
        /// 签章不存在：返回0
        /// 失败：返回错误状态码及具体错误信息
        /// </returns>
        [DispId(19)]
        int IsSignature(String filePath, String filePwd, int xrefId);

        /// <summary>
        /// 获取最后一个签章的id
        /// </summary>
        /// <param name="filePath">
        /// PDF文件地址
        /// </param>
        /// <param name="filePwd">
        /// PDF文件密码
        /// </param>
        /// <returns>
        /// 成功：返回签章id
        /// 失败：返回错误状态码及具体错误信息
        /// </returns>
        [DispId(20)]
        long GetLastSignatureXrefId(String filePath, String filePwd);

        /// <summary>
        /// 获取进度提示信息
        /// </summary>
        [DispId(21)]
        string GetProgressTipInfo();

        /// <summary>
        /// 获取所有签章的ids
        /// </summary>
        /// <param name="filePath">
        /// PDF文件地址
        /// </param>
        /// <param name="filePwd">
        /// PDF文件密码
        /// </param>
        /// <returns>
        /// 成功：返回所有签章ids(使用逗号分割)
        /// 失败：返回错误状态码及具体错误信息
        /// </returns>
        [DispId(22)]
        string GetAllSignId(String filePath, String filePwd);

        /// <summary>
        /// 封装每一个签名都要执行的操作
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="filePwd"></param>
        /// <returns></returns>
        [DispId(23)]
        string CleanSignLogCache(string filePath, string filePwd);

        /// <summary>
        /// 同步签名记录到服务端
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="filePwd"></param>
        [DispId(24)]
        void SyncSignLogCache(string filePath, string filePwd);
        /// <summary>
        /// 初始化系统参数
        /// </summary>
        /// <param name="configParams"></param>
        /// <returns></returns>
        [DispId(25)]
        int SetSystemConfig(String configParams);

        /// <summary>
        /// 获取签章服务器时间
        /// </summary>
        [DispId(26)]
        string GetSignServerTime();


        /// <summary>
        /// 验证客户端权限
        /// </summary>
        /// <param name="configParams"></param>
        /// <returns></returns>
        [DispId(27)]
        string CheckSignAuth(string configParams);


        [DispId(28)]
        string UsbKeySignMutilFiles(string signParams);
        /// <summary>
        /// 显示签名服务端中转系统数据模态窗口
        /// </summary>
        [DispId(29)]
        void ViewSignCacheDlg();
    }
}
