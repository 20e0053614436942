namespace FWUpdater.Properties
{
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは ResGen または Visual Studio のようなツールを使って StronglyTypedResourceBuilder
    // クラスから自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FWUpdater.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての
        ///   リソース検索に対する現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   FDD に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string FDD {
            get {
                return ResourceManager.GetString("FDD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   CAN に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string SID_UP_APPLICATION_CAN {
            get {
                return ResourceManager.GetString("SID_UP_APPLICATION_CAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列 Firmware Update Wizard を検索します。
        /// </summary>
        public static string SID_UP_APPLICATION_TITLE {
            get {
                return ResourceManager.GetString("SID_UP_APPLICATION_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列 中止(&amp;C) を検索します。
        /// </summary>
        public static string SID_UP_CANCEL_BTN {
            get {
                return ResourceManager.GetString("SID_UP_CANCEL_BTN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列 バージョン確認中 を検索します。
        /// </summary>
        public static string SID_UP_CHECKING_MESSAGE {
            get {
                return ResourceManager.GetString("SID_UP_CHECKING_MESSAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列 閉じる(&amp;L) を検索します。
        /// </summary>
        public static string SID_UP_CLOSE_BTN {
            get {
                return ResourceManager.GetString("SID_UP_CLOSE_BTN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列 ドライバー名 を検索します。
        /// </summary>
        public static string SID_UP_DRIVER_NAME {
            get {
                return ResourceManager.GetString("SID_UP_DRIVER_NAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列 デバイス名 を検索します。
        /// </summary>
        public static string SID_UP_DRVICE_NAME {
            get {
                return ResourceManager.GetString("SID_UP_DRVICE_NAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列 バージョン情報が取得できませんでした。
        ///  
        ///アップデート対象デバイスを確認し、再試行を実施してください。 を検索します。
        /// </summary>
        public static string SID_UP_FAILED_GET_VERSION {
            get {
                return ResourceManager.GetString("SID_UP_FAILED_GET_VERSION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列 ファームウェア更新に失敗しました。
        ///  
        ///アップデート対象デバイスを確認し、再試行を実施してください。 を検索します。
        /// </summary>
        public static string SID_UP_FAILED_UPDATE {
            get {
                return ResourceManager.GetString("SID_UP_FAILED_UPDATE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列 ファームウェアの更新が完了しました。 を検索します。
        /// </summary>
        public static string SID_UP_FIRMWARE_UPDATED {
            get {
                return ResourceManager.GetString("SID_UP_FIRMWARE_UPDATED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列 更新中... を検索します。
        /// </summary>
        public static string SID_UP_FIRMWARE_UPDATING {
            get {
                return ResourceManager.GetString("SID_UP_FIRMWARE_UPDATING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列 次へ(&amp;N) &gt; を検索します。
        /// </summary>
        public static string SID_UP_NEXT_BTN {
            get {
                return ResourceManager.GetString("SID_UP_NEXT_BTN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列 ポート を検索します。
        /// </summary>
        public static string SID_UP_PORT {
            get {
                return ResourceManager.GetString("SID_UP_PORT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列 処理を中断してよろしいですか？ を検索します。
        /// </summary>
        public static string SID_UP_PROCESS_INTERRUPTION_CONFIRM {
            get {
                return ResourceManager.GetString("SID_UP_PROCESS_INTERRUPTION_CONFIRM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列 本ツールはシャットダウン要求中のため、
        ///動作できません。
        ///シャットダウン要求を行った接続機器のシャットダウンが完了しましたら、
        ///本ツールのアップデートを行ってください。 を検索します。
        /// </summary>
        public static string SID_UP_REQUEST_SHUTDOWN {
            get {
                return ResourceManager.GetString("SID_UP_REQUEST_SHUTDOWN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列 再試行(&amp;R) を検索します。
        /// </summary>
        public static string SID_UP_RETRY_BTN {
            get {
                return ResourceManager.GetString("SID_UP_RETRY_BTN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列 更新可能なデバイスを検索中です... を検索します。
        /// </summary>
        public static string SID_UP_SEARCHING_DEVICE {
            get {
                return ResourceManager.GetString("SID_UP_SEARCHING_DEVICE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列 デバイス検索中 を検索します。
        /// </summary>
        public static string SID_UP_SEARCHING_MESSAGE {
            get {
                return ResourceManager.GetString("SID_UP_SEARCHING_MESSAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列 アップデートの対象となる機器 を検索します。
        /// </summary>
        public static string SID_UP_SELECT_UPDATE_MACHINE {
            get {
                return ResourceManager.GetString("SID_UP_SELECT_UPDATE_MACHINE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列 更新を開始(&amp;U) を検索します。
        /// </summary>
        public static string SID_UP_UPDATE_BTN {
            get {
                return ResourceManager.GetString("SID_UP_UPDATE_BTN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列 以下のデバイスのファームウェアを更新しますか？ を検索します。
        /// </summary>
        public static string SID_UP_UPDATE_FIRMWARE_INFO {
            get {
                return ResourceManager.GetString("SID_UP_UPDATE_FIRMWARE_INFO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列 ファームウェアの更新は必要ありません。 を検索します。
        /// </summary>
        public static string SID_UP_UPDATE_NOT_REQUIRED {
            get {
                return ResourceManager.GetString("SID_UP_UPDATE_NOT_REQUIRED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列 更新中 を検索します。
        /// </summary>
        public static string SID_UP_UPDATING_MESSAGE {
            get {
                return ResourceManager.GetString("SID_UP_UPDATING_MESSAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列 バージョン情報の取得中です... を検索します。
        /// </summary>
        public static string SID_UP_VERSION_CHECKING {
            get {
                return ResourceManager.GetString("SID_UP_VERSION_CHECKING", resourceCulture);
            }
        }
    }
}
