/*
 * Sends one HTTP request with an optional UTF-8 body and returns the response text, reporting
 * failures through oError rather than by throwing. hSendParamConfig carries the URL, method,
 * timeout, optional credentials, content type and an optional chunk callback. When the callback is
 * set, each chunk of up to 4096 characters is passed to it along with the text gathered so far,
 * and its result becomes the new gathered text. On a non-OK status, an HTTP error or any other
 * exception, send returns whatever text it had gathered (usually "") and sets a code in oError.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Threading.Tasks;

public class VLibWebRequest
{
    /// <summary>
    /// send only ever sets this and never clears it, so a caller that reuses the instance sees the
    /// last error recorded.
    /// </summary>
    public VLibError oError = new VLibError();

    public class hSendParamConfig
    {
        public string sUrl { get; set; }
        /// <summary>
        /// The value is in seconds; send multiplies it by 1000, so the default 10 becomes a 10000
        /// ms timeout.
        /// </summary>
        public int iTimeout { get; set; } = 10;
        public string sMethod { get; set; } = "POST";
        public string sUser { get; set; } = "";
        public string sPassword { get; set; } = "";
        public string sContentType { get; set; } = "application/json; charset=UTF-8";
        public Func<string, string, Task<string>> fLongConnection { get; set; }
    }
    public async Task<string> send(hSendParamConfig oSendParamConfig, string sData)
    {
        string sResponse = "";
        try
        {
            WebRequest oRequest = WebRequest.Create(oSendParamConfig.sUrl);
            oRequest.Method = oSendParamConfig.sMethod;
            oRequest.Timeout = oSendParamConfig.iTimeout * 1000;
            // Timeout holds only for synchronous calls, so this timer aborts the asynchronous
            // ones below when no response has come by then.
            System.Threading.Timer oTimeoutTimer = new System.Threading.Timer(oState => oRequest.Abort(), null, oRequest.Timeout, System.Threading.Timeout.Infinite);
            if (!String.IsNullOrEmpty(oSendParamConfig.sUser))
            {
                oRequest.Credentials = new NetworkCredential(oSendParamConfig.sUser, oSendParamConfig.sPassword);
            }
            Stream oRequestStream;
            // With an empty sData no content type or length is set and no request stream is
            // opened, which suits methods like GET.
            if (sData.Length > 0)
            {
                byte[] aByte = Encoding.UTF8.GetBytes(sData);
                oRequest.ContentType = oSendParamConfig.sContentType;
                oRequest.ContentLength = aByte.Length;
                oRequestStream = await oRequest.GetRequestStreamAsync();
                oRequestStream.Write(aByte, 0, aByte.Length);
                oRequestStream.Close();
            }
            using WebResponse oResponse = await oRequest.GetResponseAsync();
            // The timer is disposed once the response headers arrive, so it no longer aborts the
            // request while the body is read below.
            oTimeoutTimer.Dispose();
            HttpWebResponse oHttpWebResponse = (HttpWebResponse)oResponse;
            // A 2xx code other than 200, such as 204, is not read and is recorded as
            // wrong_answer_status.
            if (oHttpWebResponse.StatusCode == HttpStatusCode.OK)
            {
                Stream oResponseStream = oResponse.GetResponseStream();
                StreamReader oStreamReader = new StreamReader(oResponseStream, Encoding.UTF8);
                const Int32 iTempBuf = 4096;
                Char[] aChar = new Char[iTempBuf];
                Int32 iSizeChar;
                while ((iSizeChar = await oStreamReader.ReadAsync(aChar, 0, aChar.Length)) > 0)
                {
                    string sTempBuffer = new string(aChar, 0, iSizeChar);
                    if (oSendParamConfig.fLongConnection == null)
                    {
                        sResponse += sTempBuffer;
                    }
                    else
                    {
                        // The callback receives (gathered text, new chunk) and may return any
                        // string, for example "" to drop what it has already handled.
                        sResponse = await oSendParamConfig.fLongConnection(sResponse, sTempBuffer);
                    }
                }
            }
            else
            {
                oError.setData("wrong_answer_status", "Неправильный статус ответа: " + oHttpWebResponse.StatusDescription);
            }
            oResponse.Close();
        }
        catch (Exception e)
        {
            // If e is not a WebException, or carries no response, the cast or the StatusCode
            // access throws, and the inner catch records "unknown".
            try
            {
                using HttpWebResponse oResponse = (HttpWebResponse)((WebException)e).Response;
                if (oResponse.StatusCode == HttpStatusCode.Unauthorized)
                {
                    oError.setData("auth", e.Message);
                }
                else
                {
                    // For example, a 404 response is recorded with the code "code=404" and the
                    // exception message as its value.
                    oError.setData("code=" + (int)oResponse.StatusCode, e.Message);
                }
            }
            catch
            {
                oError.setData("unknown", e.Message);
            }
        }
        return sResponse;
    }
}
