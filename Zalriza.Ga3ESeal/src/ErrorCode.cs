namespace Zalriza.Ga3ESeal
{
    /// <summary>
    /// ElectronicSeal.dll(EPS_*)返回的错误码(PIN码错误与多设备的值同 JhPdfSignImpl 的 EPS_ERROR_PIN_ERROR、EPS_ERROR_MORE_DEVICE)
    /// </summary>
    public enum ErrorCode : uint
    {
        /// <summary>
        /// 内存分配失败(ESealVerify 中亦用于原文杂凑不一致)
        /// </summary>
        EPS_ERR_MALLOC_FAILED = 0x0A000001,
        /// <summary>
        /// PIN码校验失败,pdwRetryCount 返回剩余次数
        /// </summary>
        EPS_ERR_PIN_COMPARE_FAILED = 0xE0170044,
        /// <summary>
        /// 发现多于一个设备
        /// </summary>
        EPS_ERR_FOUND_USBKEY_OVERSE = 0xE0170027
    }
}
