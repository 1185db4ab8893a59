/*
 * Saves a resource to disk and reports success as a bool instead of throwing. A normal URL is
 * downloaded over HTTP with the embedded browser's cookies attached. A data URI string, which may
 * hold several URIs run together, is split apart, base64-decoded and written to one file per part.
 * A small helper turns escaped slashes back into plain ones.
 */
using System;
using System.Threading.Tasks;
using HtmlAgilityPack;
using RestSharp;
using CPF.Drawing;
using CPF.Controls;
using System.Net;
using CPF;

namespace LRCJQ
{
    public partial class WebWindow
    {
        private async Task<bool> TryLoadAndSaveFile(string strUrl, string strFilename, string strPath)
        {
            // Only strings beginning with "data:" take the inline decoding path; anything else is
            // fetched from the network.
            if (!strUrl.StartsWith("data:"))
            {
                try
                {
                    var cookies = new CookieContainer();
                    cookies.Add(webBrowser1.GetAllCookie());
                    using var client = new RestClient(new RestClientOptions { CookieContainer = cookies });
                    using var proxyClient = client.SetRestClientProxy();
                    var response = await proxyClient.GetAsync(new RestRequest(strUrl));
                    // Appending "" turns a null path or name into an empty string, so Path.Combine
                    // gets no null argument.
                    await System.IO.File.WriteAllBytesAsync(System.IO.Path.Combine(strPath + "", strFilename + ""), response.RawBytes);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            // Splitting on "data:" yields one entry per run-together URI, and RemoveEmptyEntries
            // drops the empty piece before the leading prefix, so "data:image/png;base64,AAA"
            // gives ["image/png;base64,AAA"].
            string[] arr = strUrl.Split(new string[] { "data:" }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                for (int i = 0; i < arr.Length; i++)
                {
                    // The first part keeps the bare name; later parts get "_1", "_2" and so on, so
                    // they do not overwrite each other.
                    string fileName = strFilename + (i != 0 ? "_" + i : "");
                    if (arr[i].StartsWith("image/"))
                    {
                        // Every image subtype gets ".jpg", whatever its actual format.
                        fileName += ".jpg";
                    }
                    else if (arr[i].StartsWith("video/"))
                    {
                        fileName += ".mp4";
                    }
                    else
                    {
                        fileName += ".txt";
                    }

                    arr[i] = arr[i].Substring(arr[i].IndexOf(";base64,") + 8);
                    // Invalid base64 throws and is caught below, returning false; parts already
                    // written stay on disk.
                    var bytes = Convert.FromBase64String(arr[i]);
                    System.IO.File.WriteAllBytes(System.IO.Path.Combine(strPath + "", fileName), bytes);
                }

                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        private string UnescapeSlashes(string value)
        {
            // The double-escaped form must be replaced first: `a\\/b` becomes `a/b`, whereas
            // handling `\/` first would leave `a\/b`.
            return value.Replace("\\\\/", "/").Replace("\\/", "/");
        }
    }
}
