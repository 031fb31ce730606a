// Stand-in for Twitter's old XML API with Basic auth, which can't be had: a small server on
// 127.0.0.1 that answers the two calls TwitterManager makes, for the users of an XML file.
// Start: mono TwitterApi.exe PORT USERSFILE
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

public class TwitterApi
{
    // Each status posted, as it was answered; added before the answer is written.
    public readonly List<XElement> Statuses = new List<XElement>();

    private readonly XElement users;
    private readonly TcpListener listener;

    public TwitterApi(int port, String usersFile)
    {
        users = XElement.Load(usersFile);
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public int Port
    {
        get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
    }

    public static void Main(String[] args)
    {
        new TwitterApi(int.Parse(args[0]), args[1]);
        Thread.Sleep(Timeout.Infinite);
    }

    private void Serve()
    {
        while (true)
        {
            using (TcpClient client = listener.AcceptTcpClient())
            {
                try
                {
                    Answer(client.GetStream());
                }
                catch (Exception)
                {
                    // A broken or malformed request ends only its own connection.
                }
            }
        }
    }

    private void Answer(Stream stream)
    {
        StreamReader reader = new StreamReader(stream);
        String[] request = reader.ReadLine().Split(' ');
        String[] credentials = null;
        for (String line = reader.ReadLine(); !String.IsNullOrEmpty(line); line = reader.ReadLine())
        {
            if (line.StartsWith("Authorization: Basic ", StringComparison.OrdinalIgnoreCase))
                credentials = Encoding.UTF8.GetString(Convert.FromBase64String(line.Substring(21).Trim())).Split(new[] { ':' }, 2);
        }
        String[] target = request[1].Split('?');

        if (request[0] == "POST" && target[0] == "/statuses/update.xml")
        {
            XElement author = credentials == null ? null : FindUser(credentials[0]);
            if (author == null || (String)author.Element("password") != credentials[1])
            {
                Write(stream, "401 Unauthorized", "WWW-Authenticate: Basic realm=\"Twitter API\"\r\n", "<error>Could not authenticate you.</error>");
                return;
            }
            // This stub reads the status only from the query string and ignores any request body,
            // whereas Twitter's API also took it as a form-encoded POST body.
            String query = target.Length > 1 ? target[1] : String.Empty;
            String text = query.Split('&').Where(p => p.StartsWith("status=")).Select(p => WebUtility.UrlDecode(p.Substring(7))).FirstOrDefault() ?? String.Empty;
            // Any text is accepted, repeats included, whereas Twitter refused a status that
            // duplicated the user's latest one.
            XElement status = new XElement("status",
                new XElement("created_at", DateTime.UtcNow.ToString("ddd MMM dd HH:mm:ss +0000 yyyy", CultureInfo.InvariantCulture)),
                new XElement("text", text),
                new XElement("user", new XElement("screen_name", author.Element("screen_name").Value)));
            Statuses.Add(status);
            Write(stream, "200 OK", String.Empty, status.ToString());
            return;
        }
        if (request[0] == "GET" && target[0].StartsWith("/users/show/") && target[0].EndsWith(".xml"))
        {
            XElement user = FindUser(target[0].Substring(12, target[0].Length - 16));
            if (user != null)
            {
                XElement profile = new XElement(user);
                profile.Element("password").Remove();
                Write(stream, "200 OK", String.Empty, profile.ToString());
                return;
            }
        }
        Write(stream, "404 Not Found", String.Empty, "<error>Not found</error>");
    }

    private XElement FindUser(String screenName)
    {
        return users.Elements("user").FirstOrDefault(u => (String)u.Element("screen_name") == screenName);
    }

    private static void Write(Stream stream, String status, String headers, String body)
    {
        byte[] content = Encoding.UTF8.GetBytes(body);
        byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\n" + headers + "Content-Type: application/xml; charset=utf-8\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
        stream.Write(head, 0, head.Length);
        stream.Write(content, 0, content.Length);
    }
}
