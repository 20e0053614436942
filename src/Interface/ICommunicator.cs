namespace FWUpdater.Interface
{
    /// <summary>
    /// 制御ボードとの通信
    /// </summary>
    internal interface ICommunicator
    {
        /// <summary>
        /// 制御ボードにコマンドを送信する
        /// </summary>
        /// <param name="data">送信データ</param>
        void Send(string data);

        /// <summary>
        /// 制御ボードにデータを送信する
        /// </summary>
        /// <param name="data">送信データ</param>
        void Send(byte[] data);

        /// <summary>
        /// 制御ボードからデータを得る
        /// </summary>
        /// <returns>受信データ。何も届いていなければ空文字列</returns>
        string Receive();

        /// <summary>
        /// 制御ボードを切断する
        /// </summary>
        void Disconnect();
    }
}
