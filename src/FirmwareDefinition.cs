namespace FWUpdater
{
    /// <summary>
    /// ファームウェア定義 (Resources/FDD.dat の1行目: モデル名,ファームウェアファイル名,バージョン)
    /// </summary>
    internal class FirmwareDefinition
    {
        /// <summary>
        /// モデル名 (modellist_board.ini のセクション名)
        /// </summary>
        public string ModelName { get; set; }

        /// <summary>
        /// Resources フォルダ内のファームウェアファイル名
        /// </summary>
        public string DJFName { get; set; }

        /// <summary>
        /// ファームウェアのバージョン
        /// </summary>
        public string Version { get; set; }
    }
}
