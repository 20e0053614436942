/*
 * Lists the result codes of board control operations. Success comes first, so it is the default
 * value 0.
 */
namespace FWUpdater
{
    /// <summary>
    /// 制御ボード制御の結果コード
    /// </summary>
    internal enum Rcode
    {
        Success,
        OfflineErr,
        OpenPrinterErr,
        ClosePrinterErr,
        StartPrinterErr,
        WritePrinterErr,
        EndPrinterErr,
        ReadPortErr,
        DllNotFoundErr,
        ExceptionErr,
    }
}
