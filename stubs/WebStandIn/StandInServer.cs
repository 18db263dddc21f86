// Stand-in for the outside servers that the editor's ClipArt, Demos and Update tabs ask: the clip-art
// searches, the demo gallery, the image host, the update file and the files these name. It listens on
// 127.0.0.1 only and is reached through the program's own proxy settings (OverrideProxy, ProxyAddress,
// ProxyPort): it takes proxy requests (GET http://host/path?query) and CONNECT tunnels for https, and
// answers them from one folder of files, by path and query, whatever the host. Other requests (tracking,
// licence) get 404. For https it makes its own certificates, from a CA that it puts in the user's Mono
// trust store while it runs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Security.X509;
using Mono.Security.X509.Extensions;
using Mono.Unix;
using Mono.Unix.Native;
using MonoCertificate = Mono.Security.X509.X509Certificate;
using X509Certificate2 = System.Security.Cryptography.X509Certificates.X509Certificate2;

namespace WebStandIn
{
	public class StandInServer
	{
		private const string CaName = "CN=WebStandIn local CA, OU=";
		private static readonly string[] ImageTypes = { ".png", ".jpg", ".jpeg", ".gif", ".bmp" };
		private TcpListener MyListener;
		private string MyFolder;
		private RSA MyCaKey;
		private RSA MyHostKey;
		private MonoCertificate MyCa;
		private string MyCaName = CaName + System.Diagnostics.Process.GetCurrentProcess().Id + " " + Guid.NewGuid().ToString("N");
		private Dictionary<string, X509Certificate2> MyHostCertificates = new Dictionary<string, X509Certificate2>();

		/// <summary>
		/// The port listened on (Start with port 0 picks a free one).
		/// </summary>
		public int Port { get { return ((IPEndPoint)MyListener.LocalEndpoint).Port; } }

		public void Start(int Port, string Folder)
		{
			MyFolder = Path.GetFullPath(Folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			MyCaKey = new RSACryptoServiceProvider(2048);
			MyHostKey = new RSACryptoServiceProvider(2048);
			MyCa = new MonoCertificate(Sign(MyCaName, MyCaKey, null));
			MyListener = new TcpListener(IPAddress.Loopback, Port);
			MyListener.Start();
			Trust(true);
			new Thread(Accept) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			MyListener.Stop();
			Trust(false);
		}

		/// <summary>
		/// Mono trusts the certificates made for the https tunnels only while this run's CA is in the
		/// user's Mono trust store (~/.config/.mono), so it stays there while the stand-in runs; CAs left
		/// by runs whose process is gone are taken out.
		/// </summary>
		private void Trust(bool Add)
		{
			foreach (X509Stores Stores in new X509Stores[] { X509StoreManager.CurrentUser, X509StoreManager.NewCurrentUser })
			{
				foreach (MonoCertificate C in Stores.TrustedRoot.Certificates.Cast<MonoCertificate>().ToList())
					if (C.SubjectName == MyCa.SubjectName || (C.SubjectName.StartsWith(CaName) && !Running(C.SubjectName.Substring(CaName.Length).Split(' ')[0]))) Stores.TrustedRoot.Remove(C);
				if (Add) Stores.TrustedRoot.Import(MyCa);
			}
		}

		private static bool Running(string ProcessId)
		{
			try
			{
				return !System.Diagnostics.Process.GetProcessById(int.Parse(ProcessId)).HasExited;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// The CA's certificate (Host null), or a certificate for Host signed by the CA.
		/// </summary>
		private byte[] Sign(string Subject, RSA Key, string Host)
		{
			X509CertificateBuilder B = new X509CertificateBuilder(3);
			B.SerialNumber = Guid.NewGuid().ToByteArray();
			B.SerialNumber[0] &= 0x7f;
			B.IssuerName = MyCaName;
			B.SubjectName = Subject;
			B.NotBefore = DateTime.UtcNow.AddDays(-1);
			B.NotAfter = DateTime.UtcNow.AddYears(1);
			B.SubjectPublicKey = Key;
			B.Hash = "SHA256";
			if (Host == null) B.Extensions.Add(new BasicConstraintsExtension { CertificateAuthority = true });
			else B.Extensions.Add(new SubjectAltNameExtension(null, new string[] { Host }, null, null));
			return B.Sign(MyCaKey);
		}

		private X509Certificate2 HostCertificate(string Host)
		{
			lock (MyHostCertificates)
			{
				if (!MyHostCertificates.ContainsKey(Host))
				{
					PKCS12 P = new PKCS12();
					P.Password = "standin";
					P.AddCertificate(new MonoCertificate(Sign("CN=" + Host, MyHostKey, Host)));
					P.AddPkcs8ShroudedKeyBag(MyHostKey);
					MyHostCertificates[Host] = new X509Certificate2(P.GetBytes(), "standin");
				}
				return MyHostCertificates[Host];
			}
		}

		private void Accept()
		{
			try
			{
				while (true) ThreadPool.QueueUserWorkItem(Serve, MyListener.AcceptTcpClient());
			}
			catch (Exception)
			{
				// Stop closed the listener.
			}
		}

		private void Serve(object Client)
		{
			using (TcpClient C = (TcpClient)Client)
			{
				try
				{
					Stream S = C.GetStream();
					string[] Head = ReadHead(S);
					string Scheme = "http";
					if (Head[0].StartsWith("CONNECT ", StringComparison.OrdinalIgnoreCase))
					{
						// https: the tunnel is opened here and the request inside it is answered as well.
						Write(S, "HTTP/1.1 200 Connection established\r\n\r\n");
						SslStream Ssl = new SslStream(S);
						Ssl.AuthenticateAsServer(HostCertificate(Head[0].Split(' ')[1].Split(':')[0]));
						S = Ssl;
						Head = ReadHead(S);
						Scheme = "https";
					}
					Answer(S, Head, Scheme);
					S.Flush();
				}
				catch (Exception E)
				{
					Console.WriteLine("WebStandIn: " + E.Message);
				}
			}
		}

		/// <summary>
		/// Reads the request line and headers; a request body (form posts) is read and not used.
		/// </summary>
		private static string[] ReadHead(Stream S)
		{
			StringBuilder Text = new StringBuilder();
			while (Text.Length < 4 || Text[Text.Length - 1] != '\n' || Text[Text.Length - 3] != '\n')
			{
				int B = S.ReadByte();
				if (B < 0) throw new EndOfStreamException();
				Text.Append((char)B);
			}
			string[] Lines = Text.ToString().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
			int Length = ToInt(Header(Lines, "Content-Length"), 0);
			for (int i = 0; i < Length; i++) S.ReadByte();
			return Lines;
		}

		private static string Header(string[] Head, string Name)
		{
			foreach (string Line in Head)
				if (Line.StartsWith(Name + ":", StringComparison.OrdinalIgnoreCase)) return Line.Substring(Name.Length + 1).Trim();
			return null;
		}

		private static void Write(Stream S, string Text)
		{
			byte[] Data = Encoding.ASCII.GetBytes(Text);
			S.Write(Data, 0, Data.Length);
		}

		private void Answer(Stream S, string[] Head, string Scheme)
		{
			string[] RequestLine = Head[0].Split(' ');
			string Target = RequestLine[1];
			// A request made straight to the stand-in (not through it as a proxy) names its host in Host.
			if (Target.StartsWith("/")) Target = Scheme + "://" + Header(Head, "Host") + Target;
			Uri Url = new Uri(Target);
			string Type;
			byte[] Body = Respond(Url, out Type);
			string Status = Body == null ? "404 Not Found" : "200 OK";
			Console.WriteLine(RequestLine[0] + " " + Url + " -> " + Status);
			if (Body == null)
			{
				Body = Encoding.UTF8.GetBytes("Not found");
				Type = "text/plain";
			}
			Write(S, "HTTP/1.1 " + Status + "\r\nContent-Type: " + Type + "\r\nContent-Length: " + Body.Length + "\r\nConnection: close\r\n\r\n");
			if (RequestLine[0] != "HEAD") S.Write(Body, 0, Body.Length);
		}

		/// <summary>
		/// The answer to a request, or null for 404. Files are named by path (/Content/Files/NAME), by
		/// Name= (Download.aspx), by Url= (the image host, Url=Content\Files\NAME) or by q=tbn:NAME (image
		/// thumbnails), and NAME is looked up in the folder.
		/// </summary>
		private byte[] Respond(Uri Url, out string Type)
		{
			Dictionary<string, string> Query = ParseQuery(Url.Query);
			string Root = Url.Scheme + "://" + Url.Authority;
			string Site = Root + "/Content/Files/";
			string UrlPath = Uri.UnescapeDataString(Url.AbsolutePath);
			Type = "text/xml; charset=utf-8";
			if (Query.ContainsKey("Task"))
			{
				// xml.aspx: only the gallery's GetAllRecords is served; tracking and other tasks are not.
				return string.Equals(Query["Task"], "GetAllRecords", StringComparison.OrdinalIgnoreCase) ? Gallery(Get(Query, "Data"), Site) : null;
			}
			if (UrlPath.EndsWith("/search/images"))
			{
				Type = "text/javascript; charset=utf-8";
				return ImageSearch(Query, Root, Site);
			}
			if (UrlPath.TrimEnd('/').EndsWith("/search")) return ClipArtSearch(Query, Site);
			string Thumb = Get(Query, "q");
			string Name = Get(Query, "Name") ?? Get(Query, "Url") ?? (Thumb != null && Thumb.StartsWith("tbn:") ? Thumb.Substring(4) : UrlPath);
			Name = Name.Replace('\\', '/').TrimStart('/');
			if (Name.StartsWith("Content/Files/", StringComparison.OrdinalIgnoreCase)) Name = Name.Substring(14);
			string FileName = Local(Name);
			if (FileName == null) return null;
			if (File.Exists(FileName))
			{
				Type = ContentType(FileName);
				return Query.ContainsKey("Zoom") ? Zoom(FileName, Query["Zoom"], ref Type) : File.ReadAllBytes(FileName);
			}
			if (Name.EndsWith("PAD.xml", StringComparison.OrdinalIgnoreCase)) return Pad(Name, Site);
			return null;
		}

		/// <summary>
		/// OpenClipArt's search (api/search/?query=Q&amp;page=P): an RSS list of the files in clipart/
		/// whose name holds every word of Q, 20 a page.
		/// </summary>
		private byte[] ClipArtSearch(Dictionary<string, string> Query, string Site)
		{
			int Page = Math.Max(1, ToInt(Get(Query, "page"), 1));
			StringBuilder X = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<rss version=\"2.0\" xmlns:media=\"http://search.yahoo.com/mrss/\"><channel>\r\n");
			foreach (string Name in Search(Get(Query, "query")).Skip((Page - 1) * 20).Take(20))
			{
				X.Append("<item><title>" + SecurityElement.Escape(Title(Name)) + "</title>");
				X.Append("<enclosure url=\"" + SecurityElement.Escape(Address(Site, Name)) + "\" length=\"" + new FileInfo(Local(Name)).Length + "\" type=\"" + ContentType(Name) + "\"/>");
				X.Append("<media:thumbnail url=\"" + SecurityElement.Escape(Address(Site, Thumbnail(Name))) + "\"/></item>\r\n");
			}
			return Encoding.UTF8.GetBytes(X.Append("</channel></rss>\r\n").ToString());
		}

		/// <summary>
		/// Google's image search (ajax/services/search/images?rsz=N&amp;start=S&amp;q=Q): JSON results for
		/// the same files, N from offset S; an offset past the end answers "out of range".
		/// </summary>
		private byte[] ImageSearch(Dictionary<string, string> Query, string Root, string Site)
		{
			List<string> Found = Search(Get(Query, "q"));
			int Start = ToInt(Get(Query, "start"), 0);
			if (Start > 0 && Start >= Found.Count) return Encoding.UTF8.GetBytes("{\"responseData\":null,\"responseDetails\":\"out of range start\",\"responseStatus\":400}");
			List<string> Results = new List<string>();
			foreach (string Name in Found.Skip(Start).Take(ToInt(Get(Query, "rsz"), 8)))
			{
				string[] Size = Dimensions(Name);
				Results.Add("{\"url\":" + Json(Address(Site, Name)) + ",\"titleNoFormatting\":" + Json(Title(Name)) +
					",\"tbUrl\":" + Json(Root + "/images?q=tbn:" + Uri.EscapeDataString(Thumbnail(Name))) + ",\"width\":" + Json(Size[0]) +
					",\"height\":" + Json(Size[1]) + ",\"originalContextUrl\":" + Json(Address(Site, Path.GetDirectoryName(Name).Replace('\\', '/')) + "/") + "}");
			}
			return Encoding.UTF8.GetBytes("{\"responseData\":{\"results\":[" + string.Join(",", Results) + "]},\"responseDetails\":null,\"responseStatus\":200}");
		}

		/// <summary>
		/// The demo gallery (xml.aspx?Task=GetAllRecords&amp;Data=D): one record for each file in the
		/// folder D that is not an image, with its title, its address (Reference), the image of the same
		/// name (Image, a name the image host is asked for) and its subfolder as Category (Pro).
		/// </summary>
		private byte[] Gallery(string Data, string Site)
		{
			StringBuilder X = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<Records>\r\n");
			foreach (string Name in Files(Data))
			{
				if (IsImage(Name)) continue;
				string Folder = Path.GetDirectoryName(Name).Replace('\\', '/');
				X.Append("<Record><Title>" + SecurityElement.Escape(Title(Name)) + "</Title><Reference>" + SecurityElement.Escape(Address(Site, Name)) + "</Reference>");
				if (Thumbnail(Name) != Name) X.Append("<Image>" + SecurityElement.Escape(Thumbnail(Name)) + "</Image>");
				X.Append("<Category>" + SecurityElement.Escape(Folder.Length > Data.Length ? Folder.Substring(Data.Length + 1) : string.Empty) + "</Category></Record>\r\n");
			}
			return Encoding.UTF8.GetBytes(X.Append("</Records>\r\n").ToString());
		}

		/// <summary>
		/// An update file (a PAD file, NAME ending PAD.xml) that the folder doesn't hold is made from the
		/// files beside it: the one whose name holds the highest version (Animator-1.2.0.zip) is offered.
		/// </summary>
		private byte[] Pad(string Name, string Site)
		{
			string Folder = Path.GetDirectoryName(Name).Replace('\\', '/');
			string Best = null;
			Version BestVersion = null;
			foreach (string File in Files(Folder))
			{
				Match M = Regex.Match(Path.GetFileName(File), @"\d+(\.\d+){1,3}");
				if (M.Success && !File.EndsWith(".xml") && Path.GetDirectoryName(File).Replace('\\', '/') == Folder && (BestVersion == null || new Version(M.Value) > BestVersion))
				{
					Best = File;
					BestVersion = new Version(M.Value);
				}
			}
			if (Best == null) return null;
			string Program = Path.GetFileName(Best).Substring(0, Regex.Match(Path.GetFileName(Best), @"\d").Index).TrimEnd('-', '_', ' ');
			return Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<XML_DIZ_INFO><Program_Info><Program_Name>" + SecurityElement.Escape(Program) +
				"</Program_Name><Program_Version>" + BestVersion + "</Program_Version><File_Info><File_Size_Bytes>" + new FileInfo(Local(Best)).Length +
				"</File_Size_Bytes></File_Info></Program_Info><Web_Info><Download_URLs><Primary_Download_URL>" + SecurityElement.Escape(Address(Site, Best)) +
				"</Primary_Download_URL></Download_URLs></Web_Info></XML_DIZ_INFO>\r\n");
		}

		/// <summary>
		/// The image host (Image.aspx?Zoom=150px&amp;Url=...) gives the image scaled to the width Zoom.
		/// </summary>
		private static byte[] Zoom(string FileName, string Zoom, ref string Type)
		{
			int Width = ToInt(Regex.Match(Zoom, @"\d+").Value, 0);
			if (!IsImage(FileName) || Width <= 0) return File.ReadAllBytes(FileName);
			using (Image Source = Image.FromFile(FileName))
			using (Bitmap Result = new Bitmap(Width, Math.Max(1, Source.Height * Width / Source.Width)))
			using (MemoryStream M = new MemoryStream())
			{
				using (Graphics G = Graphics.FromImage(Result))
				{
					G.InterpolationMode = InterpolationMode.HighQualityBicubic;
					G.DrawImage(Source, 0, 0, Result.Width, Result.Height);
				}
				Result.Save(M, ImageFormat.Png);
				Type = "image/png";
				return M.ToArray();
			}
		}

		private List<string> Search(string Query)
		{
			string[] Words = (Query ?? string.Empty).ToLowerInvariant().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			return Files("clipart").Where(Name => Words.All(Word => Name.Substring(8).ToLowerInvariant().Contains(Word))).ToList();
		}

		/// <summary>
		/// The names (folder-relative, with /) of the files under the subfolder Folder, sorted.
		/// </summary>
		private List<string> Files(string Folder)
		{
			string Full = Local(Folder ?? string.Empty);
			if (Full == null || !Directory.Exists(Full)) return new List<string>();
			List<string> Result = Directory.GetFiles(Full, "*", SearchOption.AllDirectories).Select(F => F.Substring(MyFolder.Length).Replace('\\', '/')).ToList();
			Result.Sort(StringComparer.Ordinal);
			return Result;
		}

		/// <summary>
		/// The full path of a name in the folder, or null when it points outside the folder.
		/// </summary>
		private string Local(string Name)
		{
			string Full = Path.GetFullPath(Path.Combine(MyFolder, Name));
			return (Full + Path.DirectorySeparatorChar).StartsWith(MyFolder) ? Full : null;
		}

		/// <summary>
		/// An image of the same name beside the file (star.png for star.svg), else the file itself.
		/// </summary>
		private string Thumbnail(string Name)
		{
			if (IsImage(Name)) return Name;
			string Base = Name.Substring(0, Name.Length - Path.GetExtension(Name).Length);
			foreach (string Type in ImageTypes)
				if (File.Exists(Local(Base + Type))) return Base + Type;
			return Name;
		}

		private string[] Dimensions(string Name)
		{
			if (IsImage(Name))
			{
				using (Image I = Image.FromFile(Local(Name))) return new string[] { I.Width.ToString(), I.Height.ToString() };
			}
			string Tag = Regex.Match(File.ReadAllText(Local(Name)), "<svg[^>]*>").Value;
			return new string[] { Regex.Match(Tag, "\\swidth=\"([\\d.]+)").Groups[1].Value, Regex.Match(Tag, "\\sheight=\"([\\d.]+)").Groups[1].Value };
		}

		private static string Address(string Site, string Name)
		{
			return Site + string.Join("/", Name.Split('/').Select(Uri.EscapeDataString));
		}

		private static string Title(string Name)
		{
			return Path.GetFileNameWithoutExtension(Name).Replace('-', ' ').Replace('_', ' ');
		}

		private static bool IsImage(string Name)
		{
			return ImageTypes.Contains(Path.GetExtension(Name).ToLowerInvariant());
		}

		private static string ContentType(string Name)
		{
			string Extension = Path.GetExtension(Name).ToLowerInvariant();
			if (Extension == ".svg") return "image/svg+xml";
			if (Extension == ".xml") return "text/xml";
			if (Extension == ".jpg") return "image/jpeg";
			return IsImage(Name) ? "image/" + Extension.Substring(1) : "application/octet-stream";
		}

		private static string Json(string Text)
		{
			return "\"" + Text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
		}

		private static Dictionary<string, string> ParseQuery(string Query)
		{
			Dictionary<string, string> Result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (string Pair in Query.TrimStart('?').Split('&'))
			{
				int i = Pair.IndexOf('=');
				if (i > 0) Result[Uri.UnescapeDataString(Pair.Substring(0, i))] = Uri.UnescapeDataString(Pair.Substring(i + 1).Replace('+', ' '));
			}
			return Result;
		}

		private static string Get(Dictionary<string, string> Query, string Key)
		{
			return Query.ContainsKey(Key) ? Query[Key] : null;
		}

		private static int ToInt(string Text, int Default)
		{
			int Value;
			return int.TryParse(Text, out Value) ? Value : Default;
		}
	}

	public static class Program
	{
		/// <summary>
		/// mono WebStandIn.exe [port] [folder]: port 8080 and the files folder beside the project by default.
		/// </summary>
		public static void Main(string[] Args)
		{
			int Port = Args.Length > 0 ? int.Parse(Args[0]) : 8080;
			string Folder = Args.Length > 1 ? Args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "files");
			StandInServer Server = new StandInServer();
			Server.Start(Port, Folder);
			Console.WriteLine("WebStandIn: proxy on 127.0.0.1:" + Server.Port + ", serving " + Path.GetFullPath(Folder) + " (Ctrl+C or kill stops it)");
			UnixSignal.WaitAny(new UnixSignal[] { new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGTERM) });
			Server.Stop();
		}
	}
}
