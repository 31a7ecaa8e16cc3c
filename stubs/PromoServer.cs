// Stand-in for the promotion server, which can't be had here: a static file server on a loopback
// port that serves the files of promo/ (a sample feed and blank placeholder images). "$BASE" in a
// served XML file becomes this server's own address, so the feed's links work from any checkout.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

public static class PromoServer
{
	/// <summary>Starts serving and returns the base address, ending in a slash.</summary>
	public static string Start(string host, int port)
	{
		string address = "http://" + host + ":" + port + "/", folder = Path.Combine(AppContext.BaseDirectory, "promo");
		var listener = new HttpListener();
		listener.Prefixes.Add(address);
		listener.Start();
		Task.Run(() =>
		{
			while (true)
			{
				var context = listener.GetContext();
				string path = Path.Combine(folder, context.Request.Url.AbsolutePath.TrimStart('/'));
				if (File.Exists(path))
				{
					byte[] body = File.ReadAllBytes(path);
					if (path.EndsWith(".xml")) body = Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(body).Replace("$BASE", address.TrimEnd('/')));
					context.Response.OutputStream.Write(body);
				}
				else context.Response.StatusCode = 404;
				context.Response.Close();
			}
		});
		return address;
	}
}
