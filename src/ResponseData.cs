/*
 * Parses a comma-separated board reply and keeps only its fourth field.
 */
namespace FWUpdater
{
    /// <summary>
    /// 制御ボードの応答 (カンマ区切り: 3番目がコマンド番号、4番目がデータ)
    /// </summary>
    internal class ResponseData
    {
        private const int IDX_DATA = 3;

        public ResponseData(string response)
        {
            string[] fields = response.Split(',');
            // For "00,OK,039, 1.05\r\n", field 3 is " 1.05\r\n", which trims to "1.05". A reply
            // with fewer than four fields gives an empty string.
            this.Data = fields.Length > IDX_DATA ? fields[IDX_DATA].Trim() : string.Empty;
        }

        /// <summary>
        /// コマンド番号に続くデータ
        /// </summary>
        public string Data { get; }
    }
}
