/*
 * Supplies the setup and removal UI text in seven languages from in-memory tables, remembers the
 * chosen language in a per-user config.json, and shows a popup for switching languages. Every text
 * lookup goes through T, which reads the shared CurrentLang field on each call, so a language
 * change only affects text fetched after it. TryLoadSavedLang sets CurrentLang from the saved
 * file, so any text fetched before it runs uses the default language. ShowLanguageMenu sets
 * CurrentLang when a row is clicked, persists it with SaveLangPreference, and then runs the
 * caller's callback so the caller can fetch its text again. Both file methods treat the JSON as
 * plain text edited with regular expressions, and both swallow every exception, so a missing or
 * unreadable file leaves the language unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace HeyDaniSetup {
    /// <summary>
    /// All state lives in static fields built by the type initializer on first use. The dictionary
    /// collection initializers call Add, so a duplicated key in any table throws while the type
    /// initializes, and every later use of the class then fails with TypeInitializationException.
    /// </summary>
    internal static class I18n {
        /// <summary>
        /// Starts as English until TryLoadSavedLang or the menu changes it. The field is public and
        /// nothing here validates what is assigned: T falls back to English for an unknown code,
        /// and SaveLangPreference writes whatever value it holds. Controls already showing text
        /// keep the old language until they read T again.
        /// </summary>
        public static string CurrentLang = "en";
        /// <summary>
        /// The order of this array is the order of the rows in the language menu. Only
        /// ShowLanguageMenu reads it. TryLoadSavedLang checks saved codes against the keys of
        /// Strings instead, so a code must appear in both places to be selectable and also
        /// restorable on the next start.
        /// </summary>
        public static readonly string[] SupportedLangs = new string[] { "en", "vi", "fr", "de", "ja", "ko", "zh" };

        /// <summary>
        /// Each name is written in its own language and script, so the menu reads the same whatever
        /// UI language is active. A code with no entry here is shown by GetLangName as the raw
        /// code.
        /// </summary>
        private static readonly Dictionary<string, string> LangNames = new Dictionary<string, string> {
            { "en", "English" },
            { "vi", "Tiếng Việt" },
            { "fr", "Français" },
            { "de", "Deutsch" },
            { "ja", "日本語" },
            { "ko", "한국어" },
            { "zh", "简体中文" }
        };

        /// <summary>
        /// The outer key is a language code and the inner dictionary maps a UI key to its text.
        /// Lookups use the default case-sensitive comparer, so codes and keys must match exactly,
        /// which is why TryLoadSavedLang lowercases what it reads. Where a key sits inside a table
        /// does not matter, because dictionary order is never used. For example,
        /// btn_reinstall_confirm sits in the uninstaller group for English and in the install group
        /// for the other languages. A key missing from one language falls back to English through
        /// T.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> Strings = new Dictionary<string, Dictionary<string, string>> {
            { "en", new Dictionary<string, string> {
                { "installer_title", "Hey Dani Installer" },
                { "uninstaller_title", "Hey Dani Uninstaller" },

                // Container
                { "win_title_install", "Hey Dani v1.0.29" },
                { "hero_subtitle", "No Python Required · Ready to Run" },
                { "dir_label", "Installation Directory" },
                { "btn_browse", "Browse..." },
                { "opt_shortcut", "Create desktop shortcut for Hey Dani" },
                { "opt_launch", "Launch Hey Dani immediately after install" },

                // Badges
                { "badge_ready", "Ready" },
                { "badge_prep", "Preparing" },
                { "badge_extract", "Extracting" },
                { "badge_finalize", "Finalizing" },
                { "badge_installing", "Installing" },
                { "badge_complete", "Complete" },
                { "badge_error", "Error" },
                { "badge_uninstalling", "Uninstalling" },
                { "badge_cleanup", "Cleanup" },

                // Status bar
                { "status_ready", "Ready to install on your computer." },
                { "foot_info", "Windows 64-bit" },

                // Buttons
                { "btn_close", "Close" },
                { "btn_install", "Install Now" },
                { "btn_installing", "Installing..." },
                { "btn_finish", "Finish" },
                { "btn_retry", "Retry" },
                { "btn_cancel", "Cancel" },

                // Install process
                { "step_kill", "Stopping existing processes (if any)..." },
                { "step_prep", "Preparing binary package..." },
                { "step_extract", "Extracting Hey Dani Server..." },
                { "step_extracting_prefix", "Extracting" },
                { "step_shortcuts", "Creating shortcuts and registering with Windows..." },
                { "step_done", "Hey Dani installation complete!" },
                { "hero_deploy", "Deploying Hey Dani binaries..." },
                { "hero_done", "Hey Dani is ready to run on your computer." },
                { "step_fail", "Installation failed." },
                { "hero_fail", "An error occurred during installation." },
                { "err_missing_payload", "Missing payload.zip in installer package." },
                { "err_install_prefix", "Hey Dani installation error:" },
                { "msg_invalid_dir", "Please choose a valid installation directory." },
                { "msg_dialog_browse", "Select installation directory for Hey Dani" },
                { "msg_reinstall_title", "Hey Dani is Already Installed" },
                { "msg_reinstall_keep_badge", "100% Data Safe · ~/.heydani_standalone preserved" },
                { "msg_reinstall_confirm", "Reinstalling or upgrading will only update application binaries. All settings, chat history, API keys, and pairing data (~/.heydani_standalone) are completely preserved." },
                { "shortcut_uninstall", "Uninstall Hey Dani.lnk" },

                // Uninstaller
                { "uni_win_title", "Uninstall Hey Dani v1.0.29" },
                { "btn_reinstall_confirm", "Upgrade / Reinstall" },
                { "uni_title", "Uninstall Hey Dani" },
                { "uni_sub", "Stop processes, delete shortcuts and remove application files." },
                { "uni_remove_data", "Also remove settings & user data (~/.heydani_standalone)" },
                { "uni_btn_uninstall", "Uninstall" },
                { "uni_btn_uninstalling", "Uninstalling..." },
                { "uni_status_ready", "Click Uninstall to begin." },
                { "uni_step_kill", "Stopping Hey Dani Server processes..." },
                { "uni_step_shortcuts", "Removing shortcuts and Windows registry entries..." },
                { "uni_step_files", "Removing Hey Dani application files..." },
                { "uni_deleting_prefix", "Deleting" },
                { "uni_step_data", "Cleaning personal data (~/.heydani_standalone)..." },
                { "uni_done", "Hey Dani has been completely uninstalled!" },
                { "uni_err_prefix", "Uninstallation error: " },

                // Consent
                { "consent_agree", "I have read and accept the Security Terms and Privacy Policy" },
                { "legal_open_web", "Open in browser" },

                { "sec_btn", "Security Terms" },
                { "sec_title", "Security Terms" },
                { "sec_1_t", "1. Local Execution & Transport Encryption" },
                { "sec_1_d", "Speech recognition, voice synthesis, and desktop control execute locally on the host computer. Client-host traffic over LAN, Tailscale, or Pro/Premium Relay uses X-Dani-Token authentication and AES-256-GCM end-to-end encryption." },
                { "sec_2_t", "2. Device Access Control & Device Lock" },
                { "sec_2_d", "Pairing QR codes and access tokens authorize host control. Pro and Premium plans support multi-device management; Premium provides hardware-fingerprint Device Lock and immediate HTTP 403 revocation." },
                { "sec_3_t", "3. OS Automation & User Liability" },
                { "sec_3_d", "Desktop automation, media capture, file access, and third-party API requests run under local OS permissions. The user is solely responsible for commands issued, credentials supplied, and resulting system actions." },

                { "priv_btn", "Privacy Policy" },
                { "priv_title", "Privacy Policy" },
                { "priv_1_t", "1. Free Tier (Local-First, No Login)" },
                { "priv_1_d", "The Free tier operates locally without account registration, telemetry, or data resale. Voice audio, video uploads, and screen captures are processed and retained solely on local storage." },
                { "priv_2_t", "2. Pro & Premium Tiers (Optional Sync & Billing)" },
                { "priv_2_d", "Account registration is optional and stores salted PBKDF2 password hashes, tier status, and device records. Relay payloads remain AES-256-GCM encrypted; billing uses App Store, Google Play, PayPal, or signed keys without storing card data." },
                { "priv_3_t", "3. Local Storage & Data Control" },
                { "priv_3_d", "Configuration, pairing keys, and session logs are stored locally under ~/.heydani_standalone and browser localStorage, and may be rotated or removed at any time." }
            }},
            { "vi", new Dictionary<string, string> {
                { "installer_title", "Hey Dani Installer" },
                { "uninstaller_title", "Hey Dani Uninstaller" },

                // Container
                { "win_title_install", "Hey Dani v1.0.29" },
                { "hero_subtitle", "Không cần Python · Sẵn sàng khởi chạy" },
                { "dir_label", "Thư mục cài đặt" },
                { "btn_browse", "Chọn..." },
                { "opt_shortcut", "Tạo lối tắt Hey Dani trên Desktop" },
                { "opt_launch", "Khởi chạy Hey Dani ngay sau khi cài" },

                // Badges
                { "badge_ready", "Sẵn sàng" },
                { "badge_prep", "Chuẩn bị" },
                { "badge_extract", "Giải nén" },
                { "badge_finalize", "Hoàn thiện" },
                { "badge_installing", "Đang cài" },
                { "badge_complete", "Hoàn tất" },
                { "badge_error", "Lỗi" },
                { "badge_uninstalling", "Đang gỡ" },
                { "badge_cleanup", "Dọn dẹp" },

                // Status bar
                { "status_ready", "Sẵn sàng cài đặt vào máy tính của bạn." },
                { "foot_info", "Windows 64-bit" },

                // Buttons
                { "btn_close", "Đóng" },
                { "btn_install", "Cài đặt ngay" },
                { "btn_installing", "Đang cài đặt..." },
                { "btn_finish", "Hoàn tất" },
                { "btn_retry", "Thử lại" },
                { "btn_cancel", "Hủy" },

                // Install process
                { "step_kill", "Đang dừng tiến trình cũ (nếu có)..." },
                { "step_prep", "Đang chuẩn bị gói cài đặt nhị phân..." },
                { "step_extract", "Đang giải nén tệp thực thi Hey Dani Server..." },
                { "step_extracting_prefix", "Đang giải nén" },
                { "step_shortcuts", "Đang tạo lối tắt, trình gỡ cài đặt và đăng ký Windows..." },
                { "step_done", "Cài đặt Hey Dani hoàn tất!" },
                { "hero_deploy", "Đang triển khai tệp thực thi Hey Dani..." },
                { "hero_done", "Hey Dani đã sẵn sàng hoạt động trên máy tính của bạn." },
                { "step_fail", "Cài đặt thất bại." },
                { "hero_fail", "Đã xảy ra lỗi trong quá trình cài đặt." },
                { "err_missing_payload", "Thiếu dữ liệu payload.zip trong bộ cài." },
                { "err_install_prefix", "Lỗi cài đặt Hey Dani:" },
                { "msg_invalid_dir", "Vui lòng chọn thư mục cài đặt hợp lệ." },
                { "msg_dialog_browse", "Chọn thư mục cài đặt Hey Dani" },
                { "msg_reinstall_title", "Máy tính đã cài đặt Hey Dani" },
                { "msg_reinstall_keep_badge", "An toàn dữ liệu 100% · Giữ nguyên ~/.heydani_standalone" },
                { "msg_reinstall_confirm", "Việc cài lại hoặc nâng cấp chỉ cập nhật tệp chương trình. Toàn bộ cấu hình, lịch sử trò chuyện, API key và dữ liệu ghép đôi (~/.heydani_standalone) sẽ được giữ nguyên hoàn toàn." },
                { "btn_reinstall_confirm", "Cài lại & Giữ dữ liệu" },
                { "shortcut_uninstall", "Gỡ cài đặt Hey Dani.lnk" },

                // Uninstaller
                { "uni_win_title", "Gỡ cài đặt Hey Dani v1.0.29" },
                { "uni_title", "Gỡ cài đặt Hey Dani" },
                { "uni_sub", "Dừng tiến trình, xóa lối tắt và dọn sạch tệp ứng dụng khỏi máy tính." },
                { "uni_remove_data", "Xóa cả cấu hình & dữ liệu (~/.heydani_standalone)" },
                { "uni_btn_uninstall", "Gỡ cài đặt" },
                { "uni_btn_uninstalling", "Đang gỡ..." },
                { "uni_status_ready", "Nhấn Gỡ cài đặt để bắt đầu." },
                { "uni_step_kill", "Đang dừng tiến trình Hey Dani Server..." },
                { "uni_step_shortcuts", "Đang xóa lối tắt và mục đăng ký Windows..." },
                { "uni_step_files", "Đang xóa tệp thực thi Hey Dani..." },
                { "uni_deleting_prefix", "Đang xóa" },
                { "uni_step_data", "Đang dọn dữ liệu cá nhân (~/.heydani_standalone)..." },
                { "uni_done", "Đã gỡ cài đặt Hey Dani hoàn toàn!" },
                { "uni_err_prefix", "Gỡ cài đặt gặp lỗi: " },

                // Consent
                { "consent_agree", "Tôi đã đọc và chấp thuận Điều khoản Bảo mật và Chính sách Quyền riêng tư" },
                { "legal_open_web", "Mở trên trình duyệt" },

                { "sec_btn", "Điều khoản bảo mật" },
                { "sec_title", "Điều khoản bảo mật" },
                { "sec_1_t", "1. Thực thi cục bộ & Mã hóa truyền tải" },
                { "sec_1_d", "Nhận dạng giọng nói, tổng hợp tiếng nói và điều khiển máy tính chạy cục bộ trên PC chủ. Kết nối qua LAN, Tailscale hoặc Relay (Pro/Premium) sử dụng xác thực X-Dani-Token và mã hóa đầu cuối AES-256-GCM." },
                { "sec_2_t", "2. Kiểm soát thiết bị & Device Lock" },
                { "sec_2_d", "Mã QR ghép đôi và token cấp quyền điều khiển máy chủ. Gói Pro và Premium hỗ trợ quản lý đa thiết bị; Premium bổ sung Device Lock theo dấu vân tay phần cứng và thu hồi quyền tức thì (HTTP 403)." },
                { "sec_3_t", "3. Tự động hóa hệ điều hành & Trách nhiệm người dùng" },
                { "sec_3_d", "Tác vụ tự động hóa hệ thống, truy cập tệp, thu media và gọi API ngoài chạy theo quyền OS cục bộ. Người dùng chịu hoàn toàn trách nhiệm đối với lệnh thực thi, thông tin xác thực và tác động trên thiết bị." },

                { "priv_btn", "Quyền riêng tư" },
                { "priv_title", "Quyền riêng tư" },
                { "priv_1_t", "1. Gói Free (Cục bộ, không cần đăng nhập)" },
                { "priv_1_d", "Gói Free vận hành cục bộ, không yêu cầu tài khoản, không gắn telemetry và không bán dữ liệu. Âm thanh, video tải lên và ảnh màn hình chỉ xử lý và lưu trữ cục bộ." },
                { "priv_2_t", "2. Gói Pro & Premium (Đồng bộ, Relay & Thanh toán)" },
                { "priv_2_d", "Đăng ký tài khoản là tùy chọn, chỉ lưu mật khẩu băm PBKDF2 kèm salt, gói dịch vụ và danh sách thiết bị. Dữ liệu qua Relay giữ mã hóa AES-256-GCM; thanh toán qua App Store, Google Play, PayPal hoặc khóa ký số, không lưu thông tin thẻ." },
                { "priv_3_t", "3. Lưu trữ cục bộ & Quyền kiểm soát" },
                { "priv_3_d", "Cấu hình, khóa ghép đôi và lịch sử phiên được lưu tại ~/.heydani_standalone và localStorage trình duyệt; người dùng có thể xoay vòng khóa hoặc xóa toàn bộ dữ liệu bất kỳ lúc nào." }
            }},
            { "fr", new Dictionary<string, string> {
                { "installer_title", "Installateur Hey Dani" },
                { "uninstaller_title", "Désinstallateur Hey Dani" },

                // Container
                { "win_title_install", "Hey Dani v1.0.29" },
                { "hero_subtitle", "Sans Python requis · Prêt à démarrer" },
                { "dir_label", "Dossier d'installation" },
                { "btn_browse", "Parcourir..." },
                { "opt_shortcut", "Créer un raccourci sur le Bureau" },
                { "opt_launch", "Lancer Hey Dani après l'installation" },

                // Badges
                { "badge_ready", "Prêt" },
                { "badge_prep", "Préparation" },
                { "badge_extract", "Extraction" },
                { "badge_finalize", "Finalisation" },
                { "badge_installing", "Installation" },
                { "badge_complete", "Terminé" },
                { "badge_error", "Erreur" },
                { "badge_uninstalling", "Désinstallation" },
                { "badge_cleanup", "Nettoyage" },

                // Status bar
                { "status_ready", "Prêt à être installé sur votre ordinateur." },
                { "foot_info", "Windows 64 bits" },

                // Buttons
                { "btn_close", "Fermer" },
                { "btn_install", "Installer" },
                { "btn_installing", "Installation..." },
                { "btn_finish", "Terminer" },
                { "btn_retry", "Réessayer" },
                { "btn_cancel", "Annuler" },

                // Install process
                { "step_kill", "Arrêt des processus existants..." },
                { "step_prep", "Préparation des fichiers binaires..." },
                { "step_extract", "Extraction du serveur Hey Dani..." },
                { "step_extracting_prefix", "Extraction" },
                { "step_shortcuts", "Création des raccourcis et inscription..." },
                { "step_done", "Installation de Hey Dani terminée !" },
                { "hero_deploy", "Déploiement des exécutables Hey Dani..." },
                { "hero_done", "Hey Dani est prêt à fonctionner sur votre PC." },
                { "step_fail", "Échec de l'installation." },
                { "hero_fail", "Une erreur est survenue lors de l'installation." },
                { "err_missing_payload", "Fichier payload.zip manquant dans l'installateur." },
                { "err_install_prefix", "Erreur d'installation Hey Dani :" },
                { "msg_invalid_dir", "Veuillez choisir un dossier d'installation valide." },
                { "msg_dialog_browse", "Sélectionner le dossier d'installation de Hey Dani" },
                { "msg_reinstall_title", "Hey Dani est déjà installé" },
                { "msg_reinstall_keep_badge", "Données 100% préservées · ~/.heydani_standalone intact" },
                { "msg_reinstall_confirm", "La réinstallation ou mise à jour actualise uniquement les fichiers de l'application. Vos paramètres, l'historique, les clés API et l'appairage (~/.heydani_standalone) restent entièrement conservés." },
                { "btn_reinstall_confirm", "Réinstaller et conserver" },
                { "shortcut_uninstall", "Désinstaller Hey Dani.lnk" },

                // Uninstaller
                { "uni_win_title", "Désinstaller Hey Dani v1.0.29" },
                { "uni_title", "Désinstaller Hey Dani" },
                { "uni_sub", "Arrêter les processus, supprimer les raccourcis et nettoyer les fichiers." },
                { "uni_remove_data", "Supprimer aussi la configuration & données (~/.heydani_standalone)" },
                { "uni_btn_uninstall", "Désinstaller" },
                { "uni_btn_uninstalling", "Désinstallation..." },
                { "uni_status_ready", "Cliquez sur Désinstaller pour commencer." },
                { "uni_step_kill", "Arrêt des processus Hey Dani Server..." },
                { "uni_step_shortcuts", "Suppression des raccourcis et du registre..." },
                { "uni_step_files", "Suppression des fichiers Hey Dani..." },
                { "uni_deleting_prefix", "Suppression" },
                { "uni_step_data", "Nettoyage des données personnelles (~/.heydani_standalone)..." },
                { "uni_done", "Hey Dani a été complètement désinstallé !" },
                { "uni_err_prefix", "Erreur de désinstallation : " },

                // Consent
                { "consent_agree", "J'ai lu et j'accepte les Conditions de sécurité et la Politique de confidentialité" },
                { "legal_open_web", "Ouvrir dans le navigateur" },

                { "sec_btn", "Conditions de sécurité" },
                { "sec_title", "Conditions de sécurité" },
                { "sec_1_t", "1. Exécution locale & Chiffrement du transport" },
                { "sec_1_d", "La reconnaissance vocale, la synthèse vocale et le contrôle système s'exécutent localement sur le PC hôte. Le trafic LAN, Tailscale ou Relais Pro/Premium utilise X-Dani-Token et le chiffrement AES-256-GCM." },
                { "sec_2_t", "2. Contrôle d'accès & Verrouillage matériel" },
                { "sec_2_d", "Les codes QR et jetons autorisent le contrôle de l'hôte. Les offres Pro et Premium gèrent plusieurs appareils ; Premium ajoute le Device Lock par empreinte et la révocation HTTP 403." },
                { "sec_3_t", "3. Automatisation OS & Responsabilité utilisateur" },
                { "sec_3_d", "L'automatisation système, la capture média et les appels API tiers s'exécutent selon les droits OS locaux. L'utilisateur assume l'entière responsabilité des commandes et identifiants utilisés." },

                { "priv_btn", "Confidentialité" },
                { "priv_title", "Politique de confidentialité" },
                { "priv_1_t", "1. Offre Free (Locale, sans compte)" },
                { "priv_1_d", "L'offre Free fonctionne localement sans inscription, sans télémétrie et sans revente de données. Audio, vidéos et captures restent sur le stockage local." },
                { "priv_2_t", "2. Offres Pro & Premium (Synchro & Facturation)" },
                { "priv_2_d", "La création de compte est facultative (empreintes PBKDF2 salées, niveau d'offre, appareils). Le relais reste chiffré en AES-256-GCM ; la facturation passe par App Store, Google Play, PayPal ou clé signée sans stocker de carte." },
                { "priv_3_t", "3. Stockage local & Contrôle des données" },
                { "priv_3_d", "La configuration, les clés et les journaux sont conservés dans ~/.heydani_standalone et localStorage, et peuvent être renouvelés ou supprimés à tout moment." }
            }},
            { "de", new Dictionary<string, string> {
                { "installer_title", "Hey Dani Setup" },
                { "uninstaller_title", "Hey Dani Deinstallation" },

                // Container
                { "win_title_install", "Hey Dani v1.0.29" },
                { "hero_subtitle", "Kein Python erforderlich · Startbereit" },
                { "dir_label", "Installationsverzeichnis" },
                { "btn_browse", "Durchsuchen..." },
                { "opt_shortcut", "Desktop-Verknüpfung für Hey Dani erstellen" },
                { "opt_launch", "Hey Dani nach der Installation starten" },

                // Badges
                { "badge_ready", "Bereit" },
                { "badge_prep", "Vorbereitung" },
                { "badge_extract", "Entpacken" },
                { "badge_finalize", "Abschließen" },
                { "badge_installing", "Installiert" },
                { "badge_complete", "Fertig" },
                { "badge_error", "Fehler" },
                { "badge_uninstalling", "Entfernen" },
                { "badge_cleanup", "Bereinigen" },

                // Status bar
                { "status_ready", "Bereit zur Installation auf Ihrem Computer." },
                { "foot_info", "Windows 64-Bit" },

                // Buttons
                { "btn_close", "Schließen" },
                { "btn_install", "Jetzt installieren" },
                { "btn_installing", "Wird installiert..." },
                { "btn_finish", "Fertigstellen" },
                { "btn_retry", "Wiederholen" },
                { "btn_cancel", "Abbrechen" },

                // Install process
                { "step_kill", "Bestehende Prozesse werden beendet..." },
                { "step_prep", "Binärpaket wird vorbereitet..." },
                { "step_extract", "Hey Dani Server wird entpackt..." },
                { "step_extracting_prefix", "Entpacken" },
                { "step_shortcuts", "Verknüpfungen und Registrierung werden erstellt..." },
                { "step_done", "Installation von Hey Dani abgeschlossen!" },
                { "hero_deploy", "Hey Dani Dateien werden bereitgestellt..." },
                { "hero_done", "Hey Dani ist bereit für den Einsatz auf Ihrem PC." },
                { "step_fail", "Installation fehlgeschlagen." },
                { "hero_fail", "Bei der Installation ist ein Fehler aufgetreten." },
                { "err_missing_payload", "payload.zip fehlt im Installationspaket." },
                { "err_install_prefix", "Hey Dani Installationsfehler:" },
                { "msg_invalid_dir", "Bitte wählen Sie ein gültiges Installationsverzeichnis." },
                { "msg_dialog_browse", "Installationsordner für Hey Dani auswählen" },
                { "msg_reinstall_title", "Hey Dani ist bereits installiert" },
                { "msg_reinstall_keep_badge", "100% Datensicherheit · ~/.heydani_standalone bleibt erhalten" },
                { "msg_reinstall_confirm", "Bei einer Neuinstallation oder Aktualisierung werden nur die Programmdateien erneuert. Alle Einstellungen, Chatverläufe, API-Schlüssel und Kopplungsdaten (~/.heydani_standalone) bleiben vollständig erhalten." },
                { "btn_reinstall_confirm", "Neu installieren" },
                { "shortcut_uninstall", "Hey Dani deinstallieren.lnk" },

                // Uninstaller
                { "uni_win_title", "Hey Dani deinstallieren v1.0.29" },
                { "uni_title", "Hey Dani deinstallieren" },
                { "uni_sub", "Prozesse beenden, Verknüpfungen löschen und Programmdateien entfernen." },
                { "uni_remove_data", "Auch Einstellungen & Daten löschen (~/.heydani_standalone)" },
                { "uni_btn_uninstall", "Deinstallieren" },
                { "uni_btn_uninstalling", "Wird entfernt..." },
                { "uni_status_ready", "Klicken Sie auf Deinstallieren, um zu beginnen." },
                { "uni_step_kill", "Hey Dani Server Prozesse werden beendet..." },
                { "uni_step_shortcuts", "Verknüpfungen und Registrierungseinträge löschen..." },
                { "uni_step_files", "Hey Dani Anwendungsdateien werden gelöscht..." },
                { "uni_deleting_prefix", "Löschen" },
                { "uni_step_data", "Persönliche Daten bereinigen (~/.heydani_standalone)..." },
                { "uni_done", "Hey Dani wurde vollständig deinstalliert!" },
                { "uni_err_prefix", "Deinstallationsfehler: " },

                // Consent
                { "consent_agree", "Ich habe die Sicherheitsbedingungen und Datenschutzrichtlinie gelesen und akzeptiert" },
                { "legal_open_web", "Im Browser öffnen" },

                { "sec_btn", "Sicherheitsbedingungen" },
                { "sec_title", "Sicherheitsbedingungen" },
                { "sec_1_t", "1. Lokale Ausführung & Transportverschlüsselung" },
                { "sec_1_d", "Spracherkennung, Sprachsynthese und Systemsteuerung laufen lokal auf dem Host-PC. Verbindungen über LAN, Tailscale oder Pro/Premium-Relay nutzen X-Dani-Token und AES-256-GCM." },
                { "sec_2_t", "2. Gerätezugriff & Device Lock" },
                { "sec_2_d", "Kopplungs-QR-Codes und Token gewähren Host-Steuerung. Pro und Premium unterstützen mehrere Geräte; Premium bietet Device Lock per Fingerabdruck und sofortigen HTTP-403-Widerruf." },
                { "sec_3_t", "3. OS-Automatisierung & Nutzerhaftung" },
                { "sec_3_d", "Systemautomatisierung, Medienaufnahme und externe API-Aufrufe erfolgen unter lokalen OS-Rechten. Der Nutzer trägt die volle Verantwortung für Befehle, Zugangsdaten und Systemaktionen." },

                { "priv_btn", "Datenschutz" },
                { "priv_title", "Datenschutzrichtlinie" },
                { "priv_1_t", "1. Free-Tarif (Lokal, ohne Konto)" },
                { "priv_1_d", "Der Free-Tarif arbeitet lokal ohne Registrierung, Telemetrie oder Datenverkauf. Audio, Videos und Screenshots verbleiben ausschließlich auf lokalem Speicher." },
                { "priv_2_t", "2. Pro- & Premium-Tarife (Sync, Relay & Abrechnung)" },
                { "priv_2_d", "Ein Konto ist optional und speichert gesalzene PBKDF2-Hashes, Tarifstatus und Gerätedaten. Relay-Daten bleiben AES-256-GCM-verschlüsselt; Zahlungen erfolgen über App Store, Google Play, PayPal oder Lizenzschlüssel ohne Kartenspeicherung." },
                { "priv_3_t", "3. Lokale Speicherung & Datenkontrolle" },
                { "priv_3_d", "Konfiguration, Schlüssel und Sitzungsdaten liegen unter ~/.heydani_standalone sowie im Browser-localStorage und können jederzeit rotiert oder gelöscht werden." }
            }},
            { "ja", new Dictionary<string, string> {
                { "installer_title", "Hey Dani インストーラー" },
                { "uninstaller_title", "Hey Dani アンインストーラー" },

                // Container
                { "win_title_install", "Hey Dani v1.0.29" },
                { "hero_subtitle", "Python不要 · すぐに起動可能" },
                { "dir_label", "インストール先フォルダ" },
                { "btn_browse", "参照..." },
                { "opt_shortcut", "デスクトップに Hey Dani のショートカットを作成" },
                { "opt_launch", "インストール完了後に Hey Dani を起動" },

                // Badges
                { "badge_ready", "準備完了" },
                { "badge_prep", "準備中" },
                { "badge_extract", "展開中" },
                { "badge_finalize", "最終処理" },
                { "badge_installing", "導入中" },
                { "badge_complete", "完了" },
                { "badge_error", "エラー" },
                { "badge_uninstalling", "削除中" },
                { "badge_cleanup", "整理中" },

                // Status bar
                { "status_ready", "PCにインストールする準備が整いました。" },
                { "foot_info", "Windows 64ビット" },

                // Buttons
                { "btn_close", "閉じる" },
                { "btn_install", "今すぐインストール" },
                { "btn_installing", "インストール中..." },
                { "btn_finish", "完了" },
                { "btn_retry", "再試行" },
                { "btn_cancel", "キャンセル" },

                // Install process
                { "step_kill", "既存のプロセスを停止中..." },
                { "step_prep", "バイナリパッケージを準備中..." },
                { "step_extract", "Hey Dani Serverを展開中..." },
                { "step_extracting_prefix", "展開中" },
                { "step_shortcuts", "ショートカット作成とアンインストール登録中..." },
                { "step_done", "Hey Daniのインストールが完了しました！" },
                { "hero_deploy", "Hey Daniバイナリを配置中..." },
                { "hero_done", "Hey Daniをご利用いただけます。" },
                { "step_fail", "インストールに失敗しました。" },
                { "hero_fail", "インストール中にエラーが発生しました。" },
                { "err_missing_payload", "インストーラーに payload.zip がありません。" },
                { "err_install_prefix", "Hey Dani インストールエラー:" },
                { "msg_invalid_dir", "有効なインストール先フォルダを選択してください。" },
                { "msg_dialog_browse", "Hey Daniのインストール先を選択" },
                { "msg_reinstall_title", "Hey Dani は既にインストールされています" },
                { "msg_reinstall_keep_badge", "データ 100% 保護 · ~/.heydani_standalone を保持" },
                { "msg_reinstall_confirm", "再インストールまたはアップグレードではアプリ本体のみが更新されます。設定、チャット履歴、APIキー、ペアリングデータ (~/.heydani_standalone) はすべて完全に保持されます。" },
                { "btn_reinstall_confirm", "再インストール" },
                { "shortcut_uninstall", "Hey Daniのアンインストール.lnk" },

                // Uninstaller
                { "uni_win_title", "Hey Daniのアンインストール v1.0.29" },
                { "uni_title", "Hey Daniのアンインストール" },
                { "uni_sub", "プロセスを停止し、ショートカットを削除してアプリを消去します。" },
                { "uni_remove_data", "設定とユーザーデータも削除 (~/.heydani_standalone)" },
                { "uni_btn_uninstall", "アンインストール" },
                { "uni_btn_uninstalling", "アンインストール中..." },
                { "uni_status_ready", "開始するにはアンインストールをクリックしてください。" },
                { "uni_step_kill", "Hey Dani Serverプロセスを停止中..." },
                { "uni_step_shortcuts", "ショートカットとレジストリを削除中..." },
                { "uni_step_files", "Hey Dani実行ファイルを削除中..." },
                { "uni_deleting_prefix", "削除中" },
                { "uni_step_data", "個人データを削除中 (~/.heydani_standalone)..." },
                { "uni_done", "Hey Daniが完全にアンインストールされました！" },
                { "uni_err_prefix", "アンインストールエラー: " },

                // Consent
                { "consent_agree", "セキュリティ規約およびプライバシーポリシーを確認し、同意します" },
                { "legal_open_web", "ブラウザで開く" },

                { "sec_btn", "セキュリティ規約" },
                { "sec_title", "セキュリティ規約" },
                { "sec_1_t", "1. ローカル実行および通信暗号化" },
                { "sec_1_d", "音声認識、音声合成、PC操作はホストPC上でローカル実行されます。LAN、Tailscale、またはPro/Premiumリレー通信ではX-Dani-Token認証およびAES-256-GCM暗号化を使用します。" },
                { "sec_2_t", "2. デバイスアクセス制御とDevice Lock" },
                { "sec_2_d", "ペアリングQRコードとトークンはホスト操作権限を付与します。ProおよびPremiumは複数端末管理に対応し、Premiumは指紋ベースのDevice Lockと即時HTTP 403失効を提供します。" },
                { "sec_3_t", "3. OS自動操作と利用者の責任" },
                { "sec_3_d", "OS自動操作、メディア取得、外部API呼び出しはローカルOS権限下で実行されます。実行されたコマンド、認証情報、およびシステム上の操作結果は利用者の責任となります。" },

                { "priv_btn", "プライバシー" },
                { "priv_title", "プライバシーポリシー" },
                { "priv_1_t", "1. Freeプラン（ローカル優先・ログイン不要）" },
                { "priv_1_d", "Freeプランはアカウント登録・テレメトリ・データ販売なしでローカル動作します。音声、アップロード動画、画面キャプチャはローカル保存領域のみで処理されます。" },
                { "priv_2_t", "2. Pro・Premiumプラン（任意同期・課金処理）" },
                { "priv_2_d", "アカウント登録は任意であり、ソルト付きPBKDF2ハッシュ、プラン状態、端末情報を保存します。リレー通信はAES-256-GCMで暗号化され、決済はApp Store・Google Play・PayPal・署名キーで検証しカード情報は保持しません。" },
                { "priv_3_t", "3. ローカル保存およびデータ管理" },
                { "priv_3_d", "設定、鍵情報、履歴は ~/.heydani_standalone とブラウザのlocalStorageに保存され、いつでも鍵の更新または削除が可能です。" }
            }},
            { "ko", new Dictionary<string, string> {
                { "installer_title", "Hey Dani 설치 프로그램" },
                { "uninstaller_title", "Hey Dani 제거 프로그램" },

                // Container
                { "win_title_install", "Hey Dani v1.0.29" },
                { "hero_subtitle", "Python 불필요 · 바로 실행 가능" },
                { "dir_label", "설치 폴더" },
                { "btn_browse", "찾아보기..." },
                { "opt_shortcut", "바탕화면에 Hey Dani 바로가기 만들기" },
                { "opt_launch", "설치 완료 후 Hey Dani 즉시 실행" },

                // Badges
                { "badge_ready", "준비 완료" },
                { "badge_prep", "준비 중" },
                { "badge_extract", "해제 중" },
                { "badge_finalize", "마무리" },
                { "badge_installing", "설치 중" },
                { "badge_complete", "완료" },
                { "badge_error", "오류" },
                { "badge_uninstalling", "제거 중" },
                { "badge_cleanup", "정리 중" },

                // Status bar
                { "status_ready", "컴퓨터에 설치할 준비가 되었습니다." },
                { "foot_info", "Windows 64비트" },

                // Buttons
                { "btn_close", "닫기" },
                { "btn_install", "지금 설치" },
                { "btn_installing", "설치 중..." },
                { "btn_finish", "완료" },
                { "btn_retry", "다시 시도" },
                { "btn_cancel", "취소" },

                // Install process
                { "step_kill", "기존 프로세스 중지 중..." },
                { "step_prep", "바이너리 패키지 준비 중..." },
                { "step_extract", "Hey Dani Server 압축 해제 중..." },
                { "step_extracting_prefix", "압축 해제 중" },
                { "step_shortcuts", "바로가기 생성 및 프로그램 등록 중..." },
                { "step_done", "Hey Dani 설치가 완료되었습니다!" },
                { "hero_deploy", "Hey Dani 실행 파일 배포 중..." },
                { "hero_done", "Hey Dani를 사용할 준비가 되었습니다." },
                { "step_fail", "설치에 실패했습니다." },
                { "hero_fail", "설치 중 오류가 발생했습니다." },
                { "err_missing_payload", "설치 패키지에 payload.zip 파일이 없습니다." },
                { "err_install_prefix", "Hey Dani 설치 오류:" },
                { "msg_invalid_dir", "올바른 설치 경로를 선택해 주세요." },
                { "msg_dialog_browse", "Hey Dani 설치 폴더 선택" },
                { "msg_reinstall_title", "Hey Dani가 이미 설치되어 있습니다" },
                { "msg_reinstall_keep_badge", "100% 데이터 보호 · ~/.heydani_standalone 유지" },
                { "msg_reinstall_confirm", "재설치 또는 업그레이드 시 앱 실행 파일만 업데이트됩니다. 모든 설정, 채팅 기록, API 키 및 페어링 데이터(~/.heydani_standalone)는 그대로 안전하게 보존됩니다." },
                { "btn_reinstall_confirm", "재설치 (데이터 유지)" },
                { "shortcut_uninstall", "Hey Dani 제거.lnk" },

                // Uninstaller
                { "uni_win_title", "Hey Dani 제거 v1.0.29" },
                { "uni_title", "Hey Dani 제거" },
                { "uni_sub", "프로세스를 종료하고 바로가기 및 앱 파일을 삭제합니다." },
                { "uni_remove_data", "설정 및 사용자 데이터도 삭제 (~/.heydani_standalone)" },
                { "uni_btn_uninstall", "제거" },
                { "uni_btn_uninstalling", "제거 중..." },
                { "uni_status_ready", "제거를 시작하려면 제거 버튼을 클릭하세요." },
                { "uni_step_kill", "Hey Dani Server 프로세스 중지 중..." },
                { "uni_step_shortcuts", "바로가기 및 레지스트리 항목 삭제 중..." },
                { "uni_step_files", "Hey Dani 실행 파일 삭제 중..." },
                { "uni_deleting_prefix", "삭제 중" },
                { "uni_step_data", "개인 데이터 정리 중 (~/.heydani_standalone)..." },
                { "uni_done", "Hey Dani가 완전히 제거되었습니다!" },
                { "uni_err_prefix", "제거 오류: " },

                // Consent
                { "consent_agree", "보안 약관 및 개인정보 처리방침을 확인하였으며 이에 동의합니다" },
                { "legal_open_web", "브라우저에서 열기" },

                { "sec_btn", "보안 약관" },
                { "sec_title", "보안 약관" },
                { "sec_1_t", "1. 로컬 실행 및 전송 암호화" },
                { "sec_1_d", "음성 인식, 음성 합성 및 데스크톱 제어는 호스트 PC에서 로컬로 실행됩니다. LAN, Tailscale 또는 Pro/Premium 릴레이 통신에는 X-Dani-Token 인증과 AES-256-GCM 종단간 암호화가 적용됩니다." },
                { "sec_2_t", "2. 기기 접근 제어 및 Device Lock" },
                { "sec_2_d", "페어링 QR 코드와 토큰은 호스트 제어 권한을 부여합니다. Pro 및 Premium은 다중 기기 관리를 지원하며, Premium은 지문 기반 Device Lock 및 즉시 HTTP 403 차단을 제공합니다." },
                { "sec_3_t", "3. OS 자동화 및 사용자 책임" },
                { "sec_3_d", "OS 자동화, 미디어 캡처 및 외부 API 호출은 로컬 OS 권한 하에 실행됩니다. 실행한 명령, 입력한 자격 증명 및 시스템 결과에 대한 책임은 사용자에게 있습니다." },

                { "priv_btn", "개인정보 처리방침" },
                { "priv_title", "개인정보 처리방침" },
                { "priv_1_t", "1. Free 플랜 (로컬 우선, 로그인 불필요)" },
                { "priv_1_d", "Free 플랜은 계정 등록, 텔레메트리 및 데이터 판매 없이 로컬에서 동작합니다. 음성, 업로드 동영상 및 화면 캡처는 로컬 저장소에서만 처리됩니다." },
                { "priv_2_t", "2. Pro 및 Premium 플랜 (선택적 동기화 및 결제)" },
                { "priv_2_d", "계정 등록은 선택 사항이며 솔트된 PBKDF2 해시, 요금제 및 기기 정보를 저장합니다. 릴레이 페이로드는 AES-256-GCM 암호화를 유지하며 결제는 App Store, Google Play, PayPal 또는 서명 키로 검증되고 카드 정보는 저장하지 않습니다." },
                { "priv_3_t", "3. 로컬 저장 및 데이터 제어" },
                { "priv_3_d", "설정, 암호화 키 및 세션 기록은 ~/.heydani_standalone 및 브라우저 localStorage에 저장되며 언제든지 키를 순환하거나 삭제할 수 있습니다." }
            }},
            { "zh", new Dictionary<string, string> {
                { "installer_title", "Hey Dani 安装程序" },
                { "uninstaller_title", "Hey Dani 卸载程序" },

                // Container
                { "win_title_install", "Hey Dani v1.0.29" },
                { "hero_subtitle", "无需 Python · 即刻运行" },
                { "dir_label", "安装目录" },
                { "btn_browse", "浏览..." },
                { "opt_shortcut", "在桌面创建 Hey Dani 快捷方式" },
                { "opt_launch", "安装完成后立即启动 Hey Dani" },

                // Badges
                { "badge_ready", "就绪" },
                { "badge_prep", "准备中" },
                { "badge_extract", "解压中" },
                { "badge_finalize", "收尾" },
                { "badge_installing", "安装中" },
                { "badge_complete", "完成" },
                { "badge_error", "错误" },
                { "badge_uninstalling", "卸载中" },
                { "badge_cleanup", "清理中" },

                // Status bar
                { "status_ready", "准备安装至您的电脑。" },
                { "foot_info", "Windows 64位" },

                // Buttons
                { "btn_close", "关闭" },
                { "btn_install", "立即安装" },
                { "btn_installing", "正在安装..." },
                { "btn_finish", "完成" },
                { "btn_retry", "重试" },
                { "btn_cancel", "取消" },

                // Install process
                { "step_kill", "正在停止已有进程..." },
                { "step_prep", "正在准备二进制安装包..." },
                { "step_extract", "正在解压 Hey Dani Server..." },
                { "step_extracting_prefix", "正在解压" },
                { "step_shortcuts", "正在创建快捷方式与注册卸载信息..." },
                { "step_done", "Hey Dani 安装完成！" },
                { "hero_deploy", "正在部署 Hey Dani 可执行文件..." },
                { "hero_done", "Hey Dani 已就绪，可以在电脑上运行。" },
                { "step_fail", "安装失败。" },
                { "hero_fail", "安装过程中发生错误。" },
                { "err_missing_payload", "安装包缺少 payload.zip 数据。" },
                { "err_install_prefix", "Hey Dani 安装错误:" },
                { "msg_invalid_dir", "请选择有效的安装目录。" },
                { "msg_dialog_browse", "选择 Hey Dani 的安装目录" },
                { "msg_reinstall_title", "Hey Dani 已安装" },
                { "msg_reinstall_keep_badge", "100% 数据安全 · 完整保留 ~/.heydani_standalone" },
                { "msg_reinstall_confirm", "重新安装或升级仅会更新程序文件。您的所有设置、聊天记录、API 密钥和配对数据 (~/.heydani_standalone) 都将完整保留，不会被删除。" },
                { "btn_reinstall_confirm", "重新安装并保留数据" },
                { "shortcut_uninstall", "卸载 Hey Dani.lnk" },

                // Uninstaller
                { "uni_win_title", "卸载 Hey Dani v1.0.29" },
                { "uni_title", "卸载 Hey Dani" },
                { "uni_sub", "停止进程、删除快捷方式并清除应用程序文件。" },
                { "uni_remove_data", "同时清除配置和用户数据 (~/.heydani_standalone)" },
                { "uni_btn_uninstall", "卸载" },
                { "uni_btn_uninstalling", "正在卸载..." },
                { "uni_status_ready", "点击卸载以开始。" },
                { "uni_step_kill", "正在停止 Hey Dani Server 进程..." },
                { "uni_step_shortcuts", "正在删除快捷方式与注册表项..." },
                { "uni_step_files", "正在删除 Hey Dani 程序文件..." },
                { "uni_deleting_prefix", "正在删除" },
                { "uni_step_data", "正在清理个人数据 (~/.heydani_standalone)..." },
                { "uni_done", "Hey Dani 已彻底卸载！" },
                { "uni_err_prefix", "卸载错误: " },

                // Consent
                { "consent_agree", "我已阅读并同意《安全条款》和《隐私政策》" },
                { "legal_open_web", "在浏览器中打开" },

                { "sec_btn", "安全条款" },
                { "sec_title", "安全条款" },
                { "sec_1_t", "1. 本地执行与传输加密" },
                { "sec_1_d", "语音识别、语音合成与桌面控制均在宿主电脑本地运行。通过局域网、Tailscale 或 Pro/Premium 中继传输时，采用 X-Dani-Token 认证及 AES-256-GCM 端到端加密。" },
                { "sec_2_t", "2. 设备访问控制与 Device Lock" },
                { "sec_2_d", "配对二维码与访问令牌授予主机控制权限。Pro 与 Premium 支持多设备管理；Premium 提供硬件指纹 Device Lock 及即时 HTTP 403 吊销机制。" },
                { "sec_3_t", "3. 系统自动化与用户责任" },
                { "sec_3_d", "系统自动化、媒体采集与第三方 API 调用均在本地操作系统权限下执行。用户对所下达的指令、提供的凭据及产生的系统操作承担全部责任。" },

                { "priv_btn", "隐私政策" },
                { "priv_title", "隐私政策" },
                { "priv_1_t", "1. Free 版本（本地优先，无需登录）" },
                { "priv_1_d", "Free 版本在本地运行，无需注册账号，不含遥测追踪且不出售数据。语音、上传视频及屏幕截图仅在本地存储中处理。" },
                { "priv_2_t", "2. Pro 与 Premium 版本（可选同步与计费）" },
                { "priv_2_d", "账号注册为可选项，仅保存加盐 PBKDF2 密码哈希、订阅等级与设备记录。中继数据保持 AES-256-GCM 加密；付款通过 App Store、Google Play、PayPal 或签名密钥核验，不存储银行卡信息。" },
                { "priv_3_t", "3. 本地存储与数据控制" },
                { "priv_3_d", "配置、密钥与会话数据保存于 ~/.heydani_standalone 及浏览器 localStorage，用户可随时轮换密钥或清除数据。" }
            }}
        };

        /// <summary>
        /// Maps a code to its display name. An unknown code is returned as it is, so "pt" gives
        /// "pt". A null code throws ArgumentNullException from TryGetValue.
        /// </summary>
        public static string GetLangName(string code) {
            string name;
            if (LangNames.TryGetValue(code, out name))
                return name;
            // The fallback keeps the menu from showing an empty row when a code is in
            // SupportedLangs but has no entry in LangNames.
            return code;
        }

        /// <summary>
        /// Resolves a UI key in three steps: the current language's table, then the English table,
        /// then the key itself. For example, with CurrentLang set to "xx", which has no table,
        /// T("btn_close") skips the first test and returns "Close" from English, while T("no_such")
        /// falls through both tables and returns "no_such". A null key throws from TryGetValue.
        /// </summary>
        public static string T(string key) {
            Dictionary<string, string> table;
            string value;
            // The && short-circuits, so when CurrentLang has no table the inner key lookup is
            // skipped. The table variable is reused by the English lookup on the next line.
            if (Strings.TryGetValue(CurrentLang, out table) && table.TryGetValue(key, out value))
                return value;
            // English is the second source for every language. When CurrentLang is already "en",
            // this repeats the same lookup and fails again in the same way.
            if (Strings.TryGetValue("en", out table) && table.TryGetValue(key, out value))
                return value;
            // Returning the key means a missing entry shows up on screen as its key text, not as
            // an empty label or an exception.
            return key;
        }

        /// <summary>
        /// Restores the saved language at startup. It only reads the file and never creates or
        /// changes anything. Any exception, such as an access error or an encoding problem, is
        /// swallowed, and CurrentLang keeps its previous value.
        /// </summary>
        public static void TryLoadSavedLang() {
            try {
                // This is the same folder and file name that SaveLangPreference writes, so the two
                // methods have to change together if the location ever moves.
                string p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".heydani_standalone", "config.json");
                // When the file is missing, the method does nothing at all, and no folder is
                // created.
                if (File.Exists(p)) {
                    string json = File.ReadAllText(p, System.Text.Encoding.UTF8);
                    // This is a text search, not a JSON parse. It finds the first "lang" key
                    // anywhere in the file, including inside nested objects, that is followed by a
                    // colon and a quoted value made only of letters, underscores and hyphens. A
                    // value with digits, spaces or escapes, or a non-string value such as null,
                    // does not match. For example, {"lang": "DE"} captures DE.
                    System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(json, "\"lang\"\\s*:\\s*\"([a-zA-Z_-]+)\"");
                    if (m.Success) {
                        // Lowercasing is needed because the Strings keys are lowercase and the
                        // lookup is case-sensitive. So "DE" becomes "de", which is accepted.
                        string val = m.Groups[1].Value.Trim().ToLowerInvariant();
                        // A code with no table, such as "pt-br", is ignored and CurrentLang stays
                        // as it was. The check is made against Strings, not SupportedLangs.
                        if (Strings.ContainsKey(val)) CurrentLang = val;
                    }
                }
            } catch { }
        }

        /// <summary>
        /// Writes CurrentLang into config.json while keeping the rest of the file's text. It picks
        /// one of three paths: write a new object, rewrite an existing lang value, or insert a lang
        /// member before the final brace. Any exception is swallowed, so a failed save is not
        /// reported to the caller and only shows on the next start. CurrentLang is joined into the
        /// JSON without escaping, so this relies on codes being plain letters, as every code in
        /// SupportedLangs is.
        /// </summary>
        public static void SaveLangPreference() {
            try {
                string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".heydani_standalone");
                // This creates the folder on a first run and does nothing if the folder already
                // exists. It must come before any write, because WriteAllText does not create
                // missing folders.
                Directory.CreateDirectory(dir);
                string p = Path.Combine(dir, "config.json");
                // When there is no file, json stays empty here, and the first branch below handles
                // that the same way as a blank file.
                string json = "";
                if (File.Exists(p)) {
                    json = File.ReadAllText(p, System.Text.Encoding.UTF8);
                }
                // A blank file, or one that is exactly {} after trimming, is replaced by a new
                // object holding only lang. A file such as "{ }" with a space inside does not
                // equal "{}", so it goes to the last branch instead, which produces the same
                // result.
                if (string.IsNullOrWhiteSpace(json) || json.Trim() == "{}") {
                    // Writes a two-space-indented object with a trailing newline. For example,
                    // CurrentLang "ja" gives {\n  "lang": "ja"\n}\n. Encoding.UTF8 writes a
                    // byte-order mark, which ReadAllText in the load method recognises.
                    File.WriteAllText(p, "{\n  \"lang\": \"" + CurrentLang + "\"\n}\n", System.Text.Encoding.UTF8);
                } else if (System.Text.RegularExpressions.Regex.IsMatch(json, "\"lang\"\\s*:")) {
                    // Regex.Replace rewrites every "lang" key that has a quoted value, including
                    // ones in nested objects, and sets the spacing to one space after the colon.
                    // For example, "lang":"en" becomes "lang": "fr" when French is current. All
                    // other text in the file is kept byte for byte.
                    string updated = System.Text.RegularExpressions.Regex.Replace(json, "\"lang\"\\s*:\\s*\"[^\"]*\"", "\"lang\": \"" + CurrentLang + "\"");
                    File.WriteAllText(p, updated, System.Text.Encoding.UTF8);
                } else {
                    // This path handles a non-empty file with no lang key. It treats the last
                    // closing brace in the file as the end of the top-level object and inserts the
                    // new member just before it.
                    int closeBrace = json.LastIndexOf('}');
                    // Requiring the brace to be past position 0 means a file with no brace at all
                    // (index -1), or with a brace only at the very start, is left untouched and
                    // nothing is written.
                    if (closeBrace > 0) {
                        // Cutting at the brace and trimming the trailing whitespace places the new
                        // member straight after the last existing value. Any text after that brace
                        // is dropped and replaced by the closing "}\n" below.
                        string core = json.Substring(0, closeBrace).TrimEnd();
                        // A comma is added only when the object already has content. For example,
                        // "{ }" trims to the core "{", which gets no comma, while {"a": 1} gets
                        // one.
                        string comma = core.EndsWith("{") ? "" : ",";
                        // Worked case: {"a": 1} with CurrentLang "fr" becomes {"a": 1,\n  "lang":
                        // "fr"\n}\n. From then on the file has a lang key, so later saves take the
                        // Regex.Replace branch instead.
                        string updated = core + comma + "\n  \"lang\": \"" + CurrentLang + "\"\n}\n";
                        File.WriteAllText(p, updated, System.Text.Encoding.UTF8);
                    }
                }
            } catch { }
        }

        /// <summary>
        /// Builds a new popup under anchor on every call, with one row per code in SupportedLangs,
        /// and returns as soon as it is open. The choice is made later in a row's click handler,
        /// which sets the language, saves it, closes the popup and then calls onSelected, which may
        /// be null. Because it creates WPF elements and places them against anchor, it has to run
        /// on the thread that owns anchor.
        /// </summary>
        public static void ShowLanguageMenu(Button anchor, ThemePalette p, Action onSelected) {
            // A null palette is replaced by one built from the current Windows light or dark
            // setting, so callers without a theme can still open the menu.
            if (p == null) p = ThemePalette.Create(ThemeHelper.IsWindowsDarkTheme());
            // With StaysOpen set to false, a click outside the popup closes it without any
            // selection. AllowsTransparency is required for the Fade animation to apply, and it
            // also lets the rounded corners and margin show what is behind them. The popup opens 6
            // units below anchor and is shifted 105 units to the left.
            var pop = new System.Windows.Controls.Primitives.Popup() {
                AllowsTransparency = true,
                StaysOpen = false,
                PlacementTarget = anchor,
                Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom,
                VerticalOffset = 6,
                HorizontalOffset = -105,
                PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.Fade
            };

            // The 14-unit transparent margin gives the drop shadow (blur 20, depth 4) room to draw
            // inside the popup's own area, so it is not cut off at the popup's edge.
            var container = new Grid { Margin = new Thickness(14) };
            // The shadow is on its own layer because an Effect applies to an element's whole
            // visual subtree. Putting it on the body would also shadow every row's text. This
            // layer is excluded from hit testing, so it never takes mouse input.
            var shadow = new Border {
                CornerRadius = new CornerRadius(14),
                Background = new SolidColorBrush(p.SurfaceBg),
                IsHitTestVisible = false,
                Effect = new System.Windows.Media.Effects.DropShadowEffect {
                    Color = Colors.Black, BlurRadius = 20, ShadowDepth = 4, Opacity = p.ShadowOpacity
                }
            };
            // It is added first, so within the shared Grid cell it draws underneath the body added
            // later.
            container.Children.Add(shadow);

            // The body uses the same corner radius and background as the shadow layer, so the
            // shadow's outline matches the visible card. MinWidth keeps the card from shrinking to
            // fit short names.
            var body = new Border {
                CornerRadius = new CornerRadius(14),
                Background = new SolidColorBrush(p.SurfaceBg),
                BorderBrush = new SolidColorBrush(p.CardBorder),
                BorderThickness = new Thickness(1),
                Padding = new Thickness(5),
                MinWidth = 172
            };

            // The rows stack top to bottom in the same order as SupportedLangs.
            var col = new StackPanel { Orientation = Orientation.Vertical };
            for (int i = 0; i < SupportedLangs.Length; i++) {
                // code is declared inside the loop body, so each iteration's handlers capture
                // their own copy. Capturing the loop counter i instead would give every handler
                // the same final value.
                string code = SupportedLangs[i];
                // active is fixed when the menu is built and is never recalculated. That is enough
                // because any click closes the popup, and the next call rebuilds every row.
                bool active = code == CurrentLang;

                // The highlight background marks the current language. Other rows start
                // transparent so they blend with the card until hovered.
                var row = new Border {
                    CornerRadius = new CornerRadius(9),
                    Padding = new Thickness(10, 7, 10, 7),
                    Margin = new Thickness(0, 1, 0, 1),
                    Cursor = System.Windows.Input.Cursors.Hand,
                    Background = active ? new SolidColorBrush(p.BadgeActiveBg) : Brushes.Transparent
                };

                // The star column takes the remaining width for the name, and the auto column is
                // sized to the code label, which pushes the code to the right edge.
                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                // The active language's name is drawn in semibold with the primary text colour,
                // and the other names use the secondary colour.
                var nameTb = new TextBlock {
                    Text = GetLangName(code),
                    FontFamily = new FontFamily("Segoe UI"),
                    FontSize = 12.2,
                    FontWeight = active ? FontWeights.SemiBold : FontWeights.Normal,
                    Foreground = new SolidColorBrush(active ? p.TextPrimary : p.TextSecondary),
                    VerticalAlignment = VerticalAlignment.Center
                };
                Grid.SetColumn(nameTb, 0);
                grid.Children.Add(nameTb);

                // Shows the upper-case code, with a check mark before it on the active row. So
                // when "vi" is active its row reads "✓ VI", while the French row reads "FR".
                var codeTb = new TextBlock {
                    Text = (active ? "✓ " : "") + code.ToUpperInvariant(),
                    FontFamily = new FontFamily("Segoe UI"),
                    FontSize = 10.5,
                    FontWeight = FontWeights.SemiBold,
                    Foreground = new SolidColorBrush(active ? p.SparkMid : p.TextMuted),
                    Margin = new Thickness(12, 0, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Center
                };
                // The code label goes in the auto-width column, where its left margin keeps it
                // apart from long names.
                Grid.SetColumn(codeTb, 1);
                grid.Children.Add(codeTb);

                // The grid holding both labels becomes the row's only child, so a click anywhere
                // on the row reaches the row's handler.
                row.Child = grid;

                // Hover handlers go only on inactive rows. Without this check, MouseLeave would
                // reset the active row to transparent and its highlight would be lost.
                if (!active) {
                    // A new brush is created on each enter. Leaving the row restores Transparent,
                    // which is the same background inactive rows start with.
                    row.MouseEnter += delegate { row.Background = new SolidColorBrush(p.SecondaryBtnHover); };
                    row.MouseLeave += delegate { row.Background = Brushes.Transparent; };
                }

                // The selection runs on button release, not press, so the whole click finishes on
                // the row before the popup closes.
                row.MouseLeftButtonUp += delegate(object s, MouseButtonEventArgs e) {
                    // Marking the event handled stops it bubbling further up the popup's element
                    // tree.
                    e.Handled = true;
                    // This has to happen before saving, because SaveLangPreference reads
                    // CurrentLang rather than taking a parameter.
                    CurrentLang = code;
                    // Saving happens even when the active row is clicked again, because it carries
                    // this handler too.
                    SaveLangPreference();
                    // The popup is closed before the callback runs, so anything the callback
                    // redraws is not covered by the menu.
                    pop.IsOpen = false;
                    // The callback runs last, when the new language is already in effect, so any T
                    // calls it makes return the new text. A null callback is skipped.
                    if (onSelected != null) onSelected();
                };

                // Each row is added right after its handlers are attached, so it is fully wired
                // when it first appears.
                col.Children.Add(row);
            }

            // The assembly order matters: rows into the body, body over the shadow in the
            // container, and the container into the popup.
            body.Child = col;
            container.Children.Add(body);
            pop.Child = container;
            // The popup is opened only after the whole tree is built, so it appears with every row
            // in place. The popup is not added to any window's element tree, and only the row
            // handlers keep a reference to it.
            pop.IsOpen = true;
        }
    }
}
