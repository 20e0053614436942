namespace FWUpdater
{
    /// <summary>
    /// 更新対象候補のUSBデバイス
    /// </summary>
    public class PrinterInfo
    {
        public PrinterInfo(string port, string hardwareID, string deviceName)
        {
            this.Port = port;
            this.DeviceID = hardwareID;
            this.DeviceName = deviceName;
        }

        /// <summary>
        /// ポート名 (USB001 など)
        /// </summary>
        public string Port { get; }

        /// <summary>
        /// ハードウェアID (modellist_board.ini の DeviceID と照合する)
        /// </summary>
        public string DeviceID { get; }

        /// <summary>
        /// デバイス名 (プリンタ名)
        /// </summary>
        public string DeviceName { get; }
    }
}
