/*
 * Tests LSEmail end to end: the stored settings, the checks for blank settings, and actual
 * delivery to SmtpSink, a one-message SMTP server on loopback. The helpers Header, Body and Qp
 * decode the raw message the sink captured, so the assertions compare readable subject, sender and
 * body text.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GARTATRO.BLL;
using Xunit;

namespace GARTATRO.BLL.Tests
{
    public class EmailTests : DbTest
    {
        /// <summary>
        /// Writes all mail settings in one call with loopback as the SMTP host. Sign and TestEmail
        /// can be set to an empty string to trigger the blank-setting checks.
        /// </summary>
        private static void Set(int Port, string Sign = "办公室", string TestEmail = "test@example.com")
        {
            Assert.Null(new LSEmail().UpdateEmailSet("sender@example.com", "sender", "secret", "127.0.0.1",
                Port.ToString(CultureInfo.InvariantCulture), Sign, TestEmail, "这是一封测试邮件。", "2024-01-01 08:00").StrException);
        }

        [Fact]
        public void Settings_AreStoredWithThePasswordEncrypted()
        {
            // Nothing needs to listen on port 2525 here, because this test only reads the stored
            // settings back.
            Set(2525);
            var email = new LSEmail();

            var row = email.SelectEmailSet().Rows[0];
            Assert.Equal("127.0.0.1", row["smtpname"]);
            Assert.Equal("2525", row["smtpport"]);
            Assert.Equal("办公室", row["emailsign"]);
            Assert.Equal("test@example.com", row["testemail"]);
            Assert.NotEmpty(row["passwd"].ToString());
            // The password column holds something, but no column contains the plain password text.
            Assert.DoesNotContain(row.ItemArray, value => value.ToString().Contains("secret"));
            Assert.Equal("sender@example.com", email.GetEmailName());
            Assert.Equal("2024-01-01 08:00", email.GetTestTime());
        }

        [Fact]
        public void ToEmail_DeliversTitleBodyAndSenderName()
        {
            using (var smtp = new SmtpSink())
            {
                //同一实例上先失败的发送不影响后面成功的发送
                var email = new LSEmail();
                // A blank sign makes the send fail before any connection is made.
                Set(smtp.Port, Sign: "");
                Assert.Equal("邮箱参数不全。", email.ToEmail("zhangfei@example.com", "会议通知", "").StrException);
                //普通邮件不需要测试邮箱地址
                Set(smtp.Port, TestEmail: "");

                Assert.Null(email.ToEmail("zhangfei@example.com", "会议通知", "<p>明天九点开会</p>").StrException);

                // Secure becomes true only after the client has completed STARTTLS with the sink.
                Assert.True(smtp.Secure);
                Assert.Contains("zhangfei@example.com", smtp.Recipient);
                Assert.Equal("会议通知", Header(smtp.Message, "Subject"));
                Assert.Contains("办公室", Header(smtp.Message, "From"));
                Assert.Contains("sender@example.com", Header(smtp.Message, "From"));
                Assert.Equal("<p>明天九点开会</p>", Body(smtp.Message));
            }
        }

        [Fact]
        public void ToEmail_AnswersABlankSettingAndAMissingServer()
        {
            // The send is refused on the blank sign alone, so no server is needed on port 2525.
            Set(2525, Sign: "");
            Assert.Equal("邮箱参数不全。", new LSEmail().ToEmail("zhangfei@example.com", "标题", "内容").StrException);

            // Binding to port 0 and stopping at once gives a port that was just free and now has
            // no listener, so the connection fails.
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            var port = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            Set(port);
            Assert.Equal("邮件发送异常。", new LSEmail().ToEmail("zhangfei@example.com", "标题", "内容").StrException);
        }

        [Fact]
        public void ToTestEmail_SendsTheTestNoteToTheTestAddress()
        {
            using (var smtp = new SmtpSink())
            {
                Set(smtp.Port, TestEmail: "");
                // A blank test address is enough to refuse a test mail, even though an ordinary
                // send would accept it.
                Assert.Equal("邮箱参数不全。", new LSEmail().ToTestEmail().StrException);

                Set(smtp.Port);
                Assert.Null(new LSEmail().ToTestEmail().StrException);

                Assert.Contains("test@example.com", smtp.Recipient);
                // The test note (the eighth argument of Set) is expected as both the subject and
                // the body.
                Assert.Equal("这是一封测试邮件。", Header(smtp.Message, "Subject"));
                Assert.Equal("这是一封测试邮件。", Body(smtp.Message));
            }
        }

        //解码邮件头（含 =?charset?B/Q?…?= 编码字）
        private static string Header(string Mail, string Name)
        {
            // The header block ends at the first blank line. Folded continuation lines are joined
            // with a space so that each header fits on one line.
            var head = Mail.Substring(0, Mail.IndexOf("\r\n\r\n", StringComparison.Ordinal)).Replace("\r\n ", " ").Replace("\r\n\t", " ");
            // Multiline anchors each match to a single header line, and only the first matching
            // header is used.
            var value = Regex.Match(head, "^" + Name + ":(.*)$", RegexOptions.Multiline | RegexOptions.IgnoreCase).Groups[1].Value.Trim();
            // A B word is base64-decoded; a Q word has underscores turned into spaces and then
            // goes through Qp, so =?UTF-8?Q?a_b?= becomes "a b". The trailing whitespace in the
            // pattern removes gaps between adjacent encoded words.
            return Regex.Replace(value, @"=\?([^?]+)\?([BbQq])\?([^?]*)\?=\s*", word => Encoding.GetEncoding(word.Groups[1].Value).GetString(
                word.Groups[2].Value.ToUpperInvariant() == "B" ? Convert.FromBase64String(word.Groups[3].Value) : Qp(word.Groups[3].Value.Replace('_', ' '))));
        }

        //按 Content-Transfer-Encoding 与 charset 解码邮件体
        private static string Body(string Mail)
        {
            // The + 4 skips the blank line that separates the headers from the body.
            var body = Mail.Substring(Mail.IndexOf("\r\n\r\n", StringComparison.Ordinal) + 4);
            var charset = Regex.Match(Header(Mail, "Content-Type"), "charset=\"?([^\";]+)").Groups[1].Value;
            // The sink read the socket as Latin1, so with no transfer encoding, GetBytes on Latin1
            // recovers the original bytes one character per byte.
            var bytes = Header(Mail, "Content-Transfer-Encoding").ToLowerInvariant() switch
            {
                "base64" => Convert.FromBase64String(body.Replace("\r\n", "")),
                "quoted-printable" => Qp(body),
                _ => Encoding.Latin1.GetBytes(body),
            };
            // Serve adds a CRLF after every line, so trailing line breaks are trimmed to leave
            // only the body text.
            return Encoding.GetEncoding(charset).GetString(bytes).TrimEnd('\r', '\n');
        }

        private static byte[] Qp(string Text)
        {
            // Soft line breaks are removed first so that hex escapes split across lines join up
            // again.
            Text = Text.Replace("=\r\n", "");
            var bytes = new MemoryStream();
            for (var i = 0; i < Text.Length; i++)
            {
                // For example, "=3D" writes byte 0x3D and skips the two hex digits; any other
                // character is written as its low byte.
                if (Text[i] == '=' && i + 2 < Text.Length && Uri.IsHexDigit(Text[i + 1]))
                {
                    bytes.WriteByte(Convert.ToByte(Text.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else bytes.WriteByte((byte)Text[i]);
            }
            return bytes.ToArray();
        }
    }

    /// <summary>
    /// 127.0.0.1 上只收一封邮件的 SMTP 服务，提供 STARTTLS（自签名证书，仅本服务期间被信任）
    /// </summary>
    internal sealed class SmtpSink : IDisposable
    {
        /// <summary>
        /// Port 0 lets the operating system choose a free port, which Port then reports.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly X509Certificate2 cert;
        /// <summary>
        /// Serve sets these fields on its own thread, and the tests read them after the send has
        /// returned.
        /// </summary>
        public string Recipient = "";
        public string Message = "";
        public bool Secure;

        public SmtpSink()
        {
            using (var rsa = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=127.0.0.1", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                // The certificate is self-signed, valid from a day before to a day after now, and
                // reloaded from its PKCS#12 export so that it carries its private key for
                // AuthenticateAsServer.
                cert = X509CertificateLoader.LoadPkcs12(request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1)).Export(X509ContentType.Pfx), null);
            }
#pragma warning disable SYSLIB0014
            // This callback applies to the whole process and accepts only this certificate's hash.
            // Dispose clears it again, and the test assembly turns off parallel runs.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => certificate.GetCertHashString() == cert.GetCertHashString();
#pragma warning restore SYSLIB0014
            listener.Start();
            // Serve runs in the background and handles exactly one connection before it ends.
            Task.Run(Serve);
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        private void Serve()
        {
            using (var client = listener.AcceptTcpClient())
            {
                Stream stream = client.GetStream();
                // Latin1 maps each byte to one character, so the raw message bytes can be
                // recovered later.
                var reader = new StreamReader(stream, Encoding.Latin1);
                var writer = new StreamWriter(stream, Encoding.Latin1) { NewLine = "\r\n", AutoFlush = true };
                writer.WriteLine("220 sink");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var verb = line.Split(' ')[0].ToUpperInvariant();
                    // This is the first line of a multi-line EHLO reply; the shared reply further
                    // down ends it.
                    if (verb == "EHLO") writer.WriteLine("250-sink");
                    else if (verb == "STARTTLS")
                    {
                        writer.WriteLine("220 go on");
                        var ssl = new SslStream(stream);
                        // TLS runs over the same connection after the 220 reply. The reader and
                        // writer are then rebuilt on top of the encrypted stream.
                        ssl.AuthenticateAsServer(cert);
                        stream = ssl;
                        reader = new StreamReader(stream, Encoding.Latin1);
                        writer = new StreamWriter(stream, Encoding.Latin1) { NewLine = "\r\n", AutoFlush = true };
                        Secure = true;
                        // No 250 follows STARTTLS; the client's next command gets a reply on the
                        // encrypted stream instead.
                        continue;
                    }
                    else if (verb == "DATA")
                    {
                        writer.WriteLine("354 go on");
                        var data = new StringBuilder();
                        // Reading stops at a lone dot. A line starting with ".." loses its first
                        // dot, which undoes dot-stuffing.
                        while ((line = reader.ReadLine()) != ".")
                            data.Append(line.StartsWith("..", StringComparison.Ordinal) ? line.Substring(1) : line).Append("\r\n");
                        Message = data.ToString();
                    }
                    else if (verb == "RCPT") Recipient = line;
                    else if (verb == "QUIT")
                    {
                        writer.WriteLine("221 bye");
                        return;
                    }
                    // Before TLS, EHLO ends by advertising STARTTLS. Every other command that
                    // reaches this line, including the end of DATA, gets "250 ok".
                    writer.WriteLine(verb == "EHLO" && !Secure ? "250 STARTTLS" : "250 ok");
                }
            }
        }

        /// <summary>
        /// Clears the process-wide certificate callback and frees the port.
        /// </summary>
        public void Dispose()
        {
#pragma warning disable SYSLIB0014
            ServicePointManager.ServerCertificateValidationCallback = null;
#pragma warning restore SYSLIB0014
            listener.Stop();
        }
    }
}
