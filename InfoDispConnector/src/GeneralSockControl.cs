/*
 * Runs a line-based text exchange over an already connected TcpClient, encoding all traffic as
 * ASCII. Login answers a "Login:" prompt with the user name and a "Password:" prompt with the
 * password, then requires a reply containing "OK", throwing on any other prompt or reply.
 * Sendcommand writes one CRLF-terminated command and returns the text that arrived, with
 * three-digit status endings removed. The class holds no fields, so each call works only on the
 * client passed to it.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace InfoDispConnector
{
    class GeneralSockControl
    {
        public void Login(TcpClient client, string username, string password)
        {
            // Both methods throw at once if the client is not connected, before touching the
            // stream.
            if (client.Connected)
            {
                NetworkStream ns = client.GetStream();
                byte[] buf = new byte[1024];
                // A single Read is assumed to hold the whole prompt; each check decodes only the
                // bytes of its own read.
                int n = ns.Read(buf, 0, buf.Length);

                string _loginstr = Encoding.GetEncoding("ASCII").GetString(buf, 0, n);
                if (_loginstr.Contains("Login:"))
                {
                    // The CRLF appended here ends the line for the server, and every later write
                    // does the same.
                    byte[] _usernamebytes = Encoding.GetEncoding("ASCII").GetBytes(username + "\r\n");
                    ns.Write(_usernamebytes, 0, _usernamebytes.Length);
                }
                else
                {
                    throw new Exception("Login Incorrect");
                }
                n = ns.Read(buf, 0, buf.Length);

                string _passstr = Encoding.GetEncoding("ASCII").GetString(buf, 0, n);
                if (_passstr.Contains("Password:"))
                {
                    byte[] _passbytes = Encoding.GetEncoding("ASCII").GetBytes(password + "\r\n");
                    ns.Write(_passbytes, 0, _passbytes.Length);
                }
                else
                {
                    throw new Exception("Login Incorrect");
                }
                n = ns.Read(buf, 0, buf.Length);

                string _passrespstr = Encoding.GetEncoding("ASCII").GetString(buf, 0, n);
                // The third read only has to contain "OK" somewhere, and any other reply is
                // printed before the throw.
                if (!_passrespstr.Contains("OK"))
                {
                    Console.WriteLine(_passrespstr);
                    throw new Exception("Login Incorrect");
                }
            }
            else
            {
                throw new Exception("Client not connected.");
            }
        }

        public string Sendcommand(TcpClient client, string command)
        {
            string strmsg="";
            if (client.Connected)
            {
                NetworkStream ns = client.GetStream();
                byte[] buf = new byte[1024];

                // Unread bytes still queued from earlier traffic are thrown away, so the reply
                // collected below belongs to this command.
                while (ns.DataAvailable)
                {
                    ns.Read(buf, 0, buf.Length);
                }


                byte[] buffer = Encoding.GetEncoding("ASCII").GetBytes(command + "\r\n");
                ns.Write(buffer, 0, buffer.Length);
                // The loop below stops as soon as nothing is buffered, so only data that arrives
                // within this wait is collected.
                Thread.Sleep(100);
                
                while (ns.DataAvailable)
                {
                    buffer = new byte[1024];
                    int n = ns.Read(buffer, 0, buffer.Length);
                    strmsg += Encoding.GetEncoding("ASCII").GetString(buffer, 0, n);
                }
                // For example, "done 200\r\n" becomes "done".
                strmsg = Regex.Replace(strmsg, @" \d\d\d\r\n", "");
                return strmsg;

            }
            else
            {
                throw new Exception("Client not connected.");
            }
        }

    }
}
