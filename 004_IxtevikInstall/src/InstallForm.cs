using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using Ixtevik.Install.Platform;
using System.Diagnostics;
using Ixtevik.Install.Common;

namespace Ixtevik.Install
{
    /// <summary>
    /// インストールフォーム
    /// </summary>
    internal class InstallForm : Form
    {
        #region Variables

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button installButton;
        private System.Windows.Forms.Button finishButton;

        /// <summary>
        /// URL
        /// </summary>
        private readonly string URL = "http://www.ixtevik.example";
        /// <summary>
        /// Copyright
        /// </summary>
        private readonly string COPYRIGHT = "© IXTEVIK CORPORATION";
        /// <summary>
        /// Copyrightを書く長方形
        /// </summary>
        private readonly RectangleF copyRectangle = new RectangleF(12f, 358f, 576f, 12f);
        private readonly Font copyrightFontSize = new Font("ＭＳ Ｐゴシック", 10f);
        private readonly Font versionFontSize = new Font("ＭＳ Ｐゴシック", 16f);
        private readonly Font stdFontSize = new Font("ＭＳ Ｐゴシック", 12f);
        private readonly Font statusFontSize = new Font("ＭＳ Ｐゴシック", 10f);

        private readonly SolidBrush writeBrush = new SolidBrush(Color.FromArgb(250, 250, 250));
        private readonly SolidBrush copyrightBrush = new SolidBrush(Color.FromArgb(80, 80, 80));

        private readonly string VERSION_NAME = "";

        private StringFormat copyStringFormat;

        /// <summary>
        /// Status text drawn under the install button; UpdateStatus replaces or extends it and then
        /// requests a repaint.
        /// </summary>
        private string sStatusInfo = "";

        private IAsyncResult ar;

        /// <summary>
        /// True from the install click until FinishInstall; the power and session handlers only set
        /// the stop flag while it is true.
        /// </summary>
        private bool isInstall = false;
        /// <summary>
        /// Static and public so the completion callback and the system event handlers share it;
        /// once set, a run ends with the abort message and no reboot prompt.
        /// </summary>
        public static bool stopInstallFlag = false;

        #endregion

        #region Constructor
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public InstallForm()
        {
            InitializeComponent();

            // 文字列の表示位置をコントロールの中央にする
            copyStringFormat = new StringFormat();
            copyStringFormat.Alignment = StringAlignment.Center;
            copyStringFormat.LineAlignment = StringAlignment.Center;

            // These handlers feed stopInstallFlag while an install is running.
            Microsoft.Win32.SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);
            Microsoft.Win32.SystemEvents.SessionEnded += new Microsoft.Win32.SessionEndedEventHandler(SystemEvents_SessionEnded);
        }

        #endregion

        #region Override
        /// <summary>
        /// Overrides
        /// </summary>
        /// <param name="disposing">dispose</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 描写
        /// </summary>
        /// <param name="e">イベント引数</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // All text is drawn from current field values, so any change to them needs only
            // Invalidate to appear.
            DrawString(e.Graphics);
        }
        #endregion

        #region Initial for Control

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// コードを変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallForm));
            this.installButton = new System.Windows.Forms.Button();
            this.finishButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // installButton
            // 
            this.installButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top));
            this.installButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(231)))), ((int)(((byte)(0)))));
            this.installButton.FlatAppearance.BorderSize = 0;
            this.installButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.installButton.Font = new System.Drawing.Font("MS UI Gothic", 17F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.installButton.ForeColor = System.Drawing.SystemColors.ControlText;
            this.installButton.Location = new System.Drawing.Point(165, 222);
            this.installButton.Name = "installButton";
            this.installButton.Size = new System.Drawing.Size(270, 38);
            this.installButton.TabIndex = 4;
            this.installButton.TabStop = false;
            this.installButton.Text = "インストール";
            this.installButton.UseVisualStyleBackColor = false;
            this.installButton.Click += new System.EventHandler(this.ClickInstallButton);
            // 
            // finishButton
            // 
            this.finishButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(50)))), ((int)(((byte)(50)))));
            this.finishButton.FlatAppearance.BorderSize = 0;
            this.finishButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.finishButton.Font = new System.Drawing.Font("MS UI Gothic", 17F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.finishButton.ForeColor = System.Drawing.Color.White;
            this.finishButton.Location = new System.Drawing.Point(458, 301);
            this.finishButton.Name = "finishButton";
            this.finishButton.Size = new System.Drawing.Size(90, 38);
            this.finishButton.TabIndex = 5;
            this.finishButton.TabStop = false;
            this.finishButton.Text = "終了";
            this.finishButton.UseVisualStyleBackColor = false;
            this.finishButton.Click += new System.EventHandler(this.ClickFinishButton);
            // 
            // InstallForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackgroundImage = global::Ixtevik.Install.Properties.Resources.STVX_instmenu_BG;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ClientSize = new System.Drawing.Size(600, 380);
            this.Controls.Add(this.finishButton);
            this.Controls.Add(this.installButton);
            this.DoubleBuffered = true;
            this.ForeColor = System.Drawing.SystemColors.Control;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InstallForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Xit インストールメニュー";
            this.ResumeLayout(false);
        }

        #endregion

        #region Event
        /// <summary>
        /// sourceのURLのページをブラウザに描画する
        /// </summary>
        /// <param name="source">ソース</param>
        private void LaunchBrowser(string source)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(source);

            // URLを開くの起動
            Process proc = new Process();

            try
            {
                // 起動する情報を設定
                proc.StartInfo = startInfo;

                // 起動
                proc.Start();

                proc.Kill();
                proc.Dispose();
            }
            catch (Exception)
            {
            }
            finally
            {
                proc = null;
            }

        }

        /// <summary>
        /// インストールボタンをクリックする
        /// </summary>
        /// <param name="sender">クリックしたオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void ClickInstallButton(object sender, EventArgs e)
        {
            // 同期のため
            isInstall = true;
            // Clears the status before a new run; both buttons stay disabled until FinishInstall,
            // so a second run or a close cannot start meanwhile.
            UpdateStatus("", false);
            installButton.Enabled = false;
            finishButton.Enabled = false;

            // Each click builds a fresh MessageManager and InstallManager, so the handlers are
            // bound only for this run.
            MessageManager messageManager = new MessageManager();
            messageManager.StatusNotified += NotifyStatus;
            messageManager.ConfirmRequired += Confirm;
            messageManager.ErrorNotified += NotifyError;

            InstallManager install = new InstallManager(messageManager);

            // インストール実行
            if (!install.VerifyPlatform())
            {
                // A failed platform check re-enables the buttons at once and appends the abort
                // message on a new line after whatever status the check reported.
                FinishInstall();
                UpdateStatus("\n" + MessageManager.ALL_ABORT_MESSAGE, true);
                return;
            }

            ar = install.BeginInstall(delegate(IAsyncResult result)
            {
                string message = "";
                bool ret = install.EndInstall(ar);
                // Even a successful result shows the abort message if a resume or session end set
                // the stop flag during the run.
                if (ret && !stopInstallFlag)
                {
                    // 終了表示
                    message = MessageManager.ALL_FINISH_MESSAGE;
                }
                else
                {
                    // 失敗表示
                    message = MessageManager.ALL_ABORT_MESSAGE;
                }

                // Invoke blocks until the form's thread has shown the final message and re-enabled
                // the buttons, so the reboot prompt below appears only after the result is
                // visible.
                this.Invoke(new EventHandler(delegate
                {
                    UpdateStatus(message, false);

                    FinishInstall();
                }));

                // 完了した手順があれば、結果を表示してから再起動を確認する
                if (InstallManager.rebootFlag && !stopInstallFlag)
                {
                    SystemReboot();
                }

                if (stopInstallFlag)
                {
                    // After an interrupted run the abort message is also shown as a warning
                    // dialog.
                    NotifyError(MessageManager.ALL_ABORT_MESSAGE);
                }
            });
        }

        /// <summary>
        /// インストール終了
        /// </summary>
        private void FinishInstall()
        {
            finishButton.Enabled = true;
            installButton.Enabled = true;
            isInstall = false;
        }

        /// <summary>
        /// エラー通知
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        private DialogResult NotifyError(string message)
        {
            // Invoke runs the message box synchronously on the form's thread, so ret holds the
            // user's choice before returning; a null message returns Cancel without showing
            // anything.
            DialogResult ret = DialogResult.Cancel;
            if (message != null)
            {
                this.Invoke(new EventHandler(delegate
                {
                    ret = MessageBox.Show(message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }));
            }

            return ret;
        }

        /// <summary>
        /// Call Confirm.
        /// </summary>
        /// <param name="message">message for confirm.</param>
        /// <returns>It returns DialogResult.</returns>
        private DialogResult Confirm(string message)
        {
            // Same pattern as NotifyError but with OK and Cancel; SystemReboot restarts only on
            // OK, so a null message there means no reboot.
            DialogResult ret = DialogResult.Cancel;
            if (message != null)
            {
                this.Invoke(new EventHandler(delegate
                {
                    ret = MessageBox.Show(message, this.Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                }));
            }

            return ret;
        }

        /// <summary>
        /// Notify status.
        /// </summary>
        /// <param name="message">status message.</param>
        /// <returns>It always returns true.</returns>
        private bool NotifyStatus(string message)
        {
            if (message != null)
            {
                this.Invoke(new EventHandler(delegate
                {
                    UpdateStatus(message, false);
                }));
            }

            return true;
        }

        /// <summary>
        /// Status を更新する。
        /// </summary>
        /// <param name="message">メッセージ</param>
        /// <param name="append">追記するかどうか</param>
        private void UpdateStatus(string message, bool append)
        {
            // With append the message is concatenated, so status "X" plus "\nY" shows two lines;
            // otherwise it replaces the text.
            if (append)
            {
                sStatusInfo += message;
            }
            else
            {
                sStatusInfo = message;
            }

            if (sStatusInfo != null)
            {
                // Invalidate queues a repaint, and OnPaint then redraws the new text.
                this.Invalidate();
            }
        }

        /// <summary>
        /// 終了ボタンをクリックする
        /// </summary>
        /// <param name="sender">クリックしたオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void ClickFinishButton(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 文字列描写処理
        /// </summary>
        private void DrawString(Graphics g)
        {

            // Exceptions while drawing are swallowed, so a paint failure leaves text missing
            // instead of closing the form.
            try
            {
                // Graphicsオブジェクトの文字列レンダリング品質
                g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

                g.DrawString(COPYRIGHT, copyrightFontSize, copyrightBrush, copyRectangle, copyStringFormat);
                // Version and status use fixed coordinates over the background image; status
                // starts at x 165, the install button's left edge, and y 269, just below the
                // button's bottom at 260.
                g.DrawString(VERSION_NAME, versionFontSize, writeBrush, 277f, 147f);
                g.DrawString(sStatusInfo, statusFontSize, writeBrush, 165f, 269);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// PowerModeChanged event
        /// </summary>
        private void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            // Only a resume during a running install stops it; other power mode changes are
            // ignored.
            if (e.Mode == Microsoft.Win32.PowerModes.Resume && isInstall)
            {
                stopInstallFlag = true;
            }
        }

        /// <summary>
        /// SessionEnded event
        /// </summary>
        private void SystemEvents_SessionEnded(object sender, Microsoft.Win32.SessionEndedEventArgs e)
        {
            if (isInstall)
            {
                stopInstallFlag = true;
            }
        }

        private readonly string PROCESS_FILENAME = "shutdown.exe";
        /// <summary>
        /// Restart with a zero-second delay.
        /// </summary>
        private readonly string PROCESS_ARGUMENTS = "-r -t 0";

        /// <summary>
        /// Call system reboot
        /// </summary>
        private void SystemReboot()
        {
            DialogResult ret = Confirm(MessageManager.REBOOT_OKCANCEL_MESSAGE);
            if (ret == DialogResult.OK)
            {
                ProcessStartInfo processStart = new ProcessStartInfo();
                processStart.FileName = PROCESS_FILENAME;
                processStart.Arguments = PROCESS_ARGUMENTS;
                processStart.CreateNoWindow = true;
                // The shutdown process is started without waiting for it.
                Process.Start(processStart);
            }
        }

        #endregion

    }
}
