/*
 * Encrypts a file with AES under a key derived from the password by PBKDF2 and writes FILE.enc.
 * Decryption reads the stored salt and IV back, derives the same bytes, and compares the check
 * value before decrypting. Both directions share Run, and only the flag decides whether the
 * 32-byte header is random or read from the file.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using MilaLio.Forms;

namespace Cryptography
{
    /// <summary>
    /// ファイルをパスワードで暗号化 (FILE.enc) ・復号する。.enc は salt, IV, 照合値, 暗号文の順
    /// </summary>
    public class frmMain : BaseForm
    {
        internal TextBox txtFile = new TextBox() { Dock = DockStyle.Top };
        internal TextBox txtPass = new TextBox() { Dock = DockStyle.Top, UseSystemPasswordChar = true };

        public frmMain()
        {
            Button btnEnc = new Button() { Text = "暗号化", Dock = DockStyle.Top };
            Button btnDec = new Button() { Text = "復号", Dock = DockStyle.Top };
            btnEnc.Click += (s, e) => Run(true);
            btnDec.Click += (s, e) => Run(false);
            this.Controls.AddRange(new Control[] { btnDec, btnEnc, this.txtPass, this.txtFile, new Label() { Text = "ファイル / パスワード", Dock = DockStyle.Top } });
        }

        internal void Run(bool bEncrypt)
        {
            try
            {
                byte[] data = File.ReadAllBytes(this.txtFile.Text);
                // Encryption makes a new 32-byte header and fills it with random bytes on the next
                // line. Decryption takes the first 32 bytes of the .enc file.
                byte[] head = bEncrypt ? new byte[32] : data.Take(32).ToArray();
                if (bEncrypt) { RandomNumberGenerator.Create().GetBytes(head); }
                // The first 16 header bytes are the salt and there are 10000 iterations. Changing
                // either one breaks every existing .enc file.
                using (Rfc2898DeriveBytes db = new Rfc2898DeriveBytes(this.txtPass.Text, head.Take(16).ToArray(), 10000))
                using (Aes aes = Aes.Create())
                {
                    // GetBytes continues one derived stream. The key is the first 32 bytes and the
                    // check value is the next 16, so swapping these calls would change both.
                    aes.Key = db.GetBytes(32);
                    aes.IV = head.Skip(16).ToArray();
                    byte[] check = db.GetBytes(16);
                    if (bEncrypt)
                    {
                        // Output layout: 16 bytes salt, 16 bytes IV, 16 bytes check value, then
                        // the ciphertext.
                        File.WriteAllBytes(this.txtFile.Text + ".enc", head.Concat(check).Concat(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length)).ToArray());
                    }
                    else if (!check.SequenceEqual(data.Skip(32).Take(16)))
                    {
                        errinfo.MsgShow(this, "パスワードが違います。");
                        return;
                    }
                    else
                    {
                        // The ciphertext starts at 48 (32 header bytes plus 16 check bytes).
                        // ChangeExtension with null removes only the last extension, so
                        // "a.txt.enc" is written as "a.txt".
                        File.WriteAllBytes(Path.ChangeExtension(this.txtFile.Text, null), aes.CreateDecryptor().TransformFinalBlock(data, 48, data.Length - 48));
                    }
                }
                errinfo.MsgShow(this, "完了しました。");
            }
            catch (Exception ex)
            {
                // A missing file, a short file or a failed decryption all end here, and only the
                // message is shown.
                errinfo.MsgShow(this, ex.Message);
            }
        }
    }
}
