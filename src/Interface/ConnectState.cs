/*
 * Names the two connection states that GetConnectStatus reports for a control board.
 */
namespace FWUpdater.Interface
{
    /// <summary>
    /// 制御ボードの接続状態
    /// </summary>
    internal enum ConnectState
    {
        Connect,
        /// <summary>
        /// Reported when no board is attached and after Disconnect.
        /// </summary>
        Disconnect,
    }
}
