using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using MilaLio.Forms;

namespace Cryptography
{
    /// <summary>
    /// ファイルをパスワードで暗号化 (FILE.enc) ・復号する。ファイルは salt, IV, 照合値, 暗号文の順
    /// </summary>
    public class frmMain : Form
    {
        internal TextBox txtFile = new TextBox() { Dock = DockStyle.Top };
        internal TextBox txtPass = new TextBox() { Dock = DockStyle.Top, UseSystemPasswordChar = true };

        public frmMain()
        {
            Button btnFile = new Button() { Text = "ファイル...", Dock = DockStyle.Top };
            btnFile.Click += (s, e) =>
            {
                using (OpenFileDialog dlg = new OpenFileDialog())
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK) { this.txtFile.Text = dlg.FileName; }
                }
            };
            Button btnEnc = new Button() { Text = "暗号化", Dock = DockStyle.Top };
            Button btnDec = new Button() { Text = "復号", Dock = DockStyle.Top };
            btnEnc.Click += (s, e) => Run(true);
            btnDec.Click += (s, e) => Run(false);
            this.Controls.AddRange(new Control[] { btnDec, btnEnc, this.txtPass, new Label() { Text = "パスワード", Dock = DockStyle.Top },
                btnFile, this.txtFile, new Label() { Text = "ファイル", Dock = DockStyle.Top } });
        }

        /// <summary>
        /// パスワードと salt から鍵と照合値を作る
        /// </summary>
        Aes CreateAes(byte[] salt, byte[] iv, out byte[] check)
        {
            using (Rfc2898DeriveBytes db = new Rfc2898DeriveBytes(this.txtPass.Text, salt, 10000))
            {
                Aes aes = Aes.Create();
                aes.Key = db.GetBytes(32);
                aes.IV = iv;
                check = db.GetBytes(16);
                return aes;
            }
        }

        internal void Run(bool bEncrypt)
        {
            try
            {
                byte[] data = File.ReadAllBytes(this.txtFile.Text);
                byte[] check;
                if (bEncrypt)
                {
                    byte[] head = new byte[32];
                    RandomNumberGenerator.Create().GetBytes(head);
                    using (Aes aes = CreateAes(head.Take(16).ToArray(), head.Skip(16).ToArray(), out check))
                    using (ICryptoTransform ct = aes.CreateEncryptor())
                    {
                        File.WriteAllBytes(this.txtFile.Text + ".enc", head.Concat(check).Concat(ct.TransformFinalBlock(data, 0, data.Length)).ToArray());
                    }
                }
                else
                {
                    using (Aes aes = CreateAes(data.Take(16).ToArray(), data.Skip(16).Take(16).ToArray(), out check))
                    using (ICryptoTransform ct = aes.CreateDecryptor())
                    {
                        if (!check.SequenceEqual(data.Skip(32).Take(16)))
                        {
                            errinfo.MsgShow(this, "パスワードが違います。");
                            return;
                        }
                        File.WriteAllBytes(Path.ChangeExtension(this.txtFile.Text, null), ct.TransformFinalBlock(data, 48, data.Length - 48));
                    }
                }
                errinfo.MsgShow(this, "完了しました。");
            }
            catch (Exception ex)
            {
                errinfo.MsgShow(this, ex.Message);
            }
        }
    }
}
