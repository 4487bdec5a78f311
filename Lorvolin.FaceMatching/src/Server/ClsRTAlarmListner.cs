/*
 * Receives real-time alarm notifications over HTTP and passes them on as .NET events. Start binds
 * an HttpListener to the configured address and port, and each request flows through OnHttpRequest
 * to dispatchRequest, which first runs checkRequest on the User-Agent and path. For an accepted
 * request to cgi-bin/RTAlarm.cgi, the UTF-8 JSON body is parsed and each alm_info entry becomes an
 * RTAlarm. The whole list goes to RTAlarmReceived subscribers before the response status is sent.
 * IPAddr and PortNum must be set before Start, and Stop expects Start to have run.
 */
using System;
using HttpServer;
using System.Net;
using System.IO;
using System.Text;
using System.Collections;
using Codeplex.Data;

namespace Lorvolin.FaceMatching.Server
{
    public class ClsRTAlarmListner
    {
        // Headers
        private const string HTTP_HEADER_USER_AGENT = "User-Agent";

        // FSS User-Agent Prefix
        private const string HTTP_HEADER_FSS_USER_AGENT_VALUE = "Lorvolin Facial Features Search System Client/";

        // FSS CGI file name (Alarm Notification)
        private const string CGI_RT_ALARM_NOTIFICATION = "RTAlarm.cgi";

        /// <summary>
        /// Port used when PortNum is never assigned, so an unconfigured listener binds port 80.
        /// </summary>
        private int DefaultPortNum = 80;

        /// <summary>
        /// Created anew by each Start call and used by Stop.
        /// </summary>
        private HttpListener m_httpListener;

        private bool listenFlag = false;

        private string CGISTART { get { return "cgi-bin"; } }

        private int m_PortNum;
        public int PortNum
        {
            get { return m_PortNum; }
            set
            {
                // Values outside 1 to 65535 are dropped silently and the previous port stays, so
                // setting 70000 on a fresh instance leaves it at 80.
                if (value <= 65535 && value >= 1)
                {
                    m_PortNum = value;
                }
            }
        }

        private string m_serverIPAddr;
        public string IPAddr
        {
            get { return m_serverIPAddr; }
            set { m_serverIPAddr = value; }
        }

        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check.
        /// </summary>
        public event EventHandler<RTAlarmEventArgs> RTAlarmReceived = delegate { };
        public event EventHandler<RTAlarmEventArgs> RTAlarmDeleteReceived = delegate { };

        /// <summary>
        /// Defaults to all local interfaces; Start replaces it only when IPAddr holds non-blank
        /// text.
        /// </summary>
        private IPAddress _local;

        public ClsRTAlarmListner()
        {
            m_PortNum = DefaultPortNum;
            _local = IPAddress.Any;
        }


        /// <summary>
        /// Http通知の準備
        /// </summary>
        public void Start()
        {
            if (!string.IsNullOrWhiteSpace(m_serverIPAddr))
            {
                // IPAddress.Parse accepts only a literal IPv4 or IPv6 address, not a host name,
                // and throws FormatException otherwise.
                _local = IPAddress.Parse(m_serverIPAddr);
            }

            m_httpListener = HttpListener.Create(_local, m_PortNum);

            m_httpListener.RequestReceived += new EventHandler<RequestEventArgs>(OnHttpRequest);
            m_httpListener.Start(5);
        }

        /// <summary>
        /// Http通知待受停止
        /// </summary>
        public void Stop()
        {
            m_httpListener.Stop();
        }

        /// <summary>
        /// Http request event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnHttpRequest(object sender, RequestEventArgs e)
        {
            var response = e.Request.CreateResponse((IHttpClientContext)sender);

            // Dispatch, including every RTAlarmReceived handler, finishes before Send, so the
            // client waits for the subscribers and then gets the status that dispatch returned.
            response.Status = dispatchRequest(e.Request);

            response.Send();
        }

        /// <summary>
        /// Http Requestを解析
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private HttpStatusCode dispatchRequest(IHttpRequest request)
        {
            var result = HttpStatusCode.OK;

            if (!checkRequest(request))
            {
                return HttpStatusCode.BadRequest;
            }

            // dispatch for CGI procedure
            switch (request.UriParts[1])
            {
                case CGI_RT_ALARM_NOTIFICATION:
                    var body = new Byte[request.Body.Length];  // Body取り出し
                    string jsonText = "";
                    StreamReader reader = new StreamReader(request.Body, Encoding.UTF8);
                    jsonText = reader.ReadToEnd();
                    reader.Close();

                    var json = DynamicJson.Parse(jsonText);

                    // Collects every entry of one request so subscribers receive them in a single
                    // event; an empty alm_info array still raises RTAlarmReceived, with an empty
                    // list.
                    var alarms = new ArrayList();
                    foreach (var val in json.alm_info)
                    {
                        // unit is converted with ToString, while guid and date are taken as the
                        // dynamic JSON gives them.
                        var alarm = new RTAlarm(val.unit.ToString(), val.guid, val.date);

                        // Optional members are read only when present; a member that fails to
                        // convert skips the ones after it, which keep the constructor's null or 0.
                        try
                        {
                            // The host name the sender addressed in the request URI, not the
                            // sender's own address.
                            alarm.serverAddr = request.Uri.Host;

                            if (val.IsDefined("svid"))
                            {
                                alarm.serverId = (int)val.svid;
                            }

                            if (val.IsDefined("category"))
                            {
                                alarm.category = (int)val.category;
                            }

                            if (val.IsDefined("score"))
                            {
                                alarm.scare = val.score;
                            }

                            if (val.IsDefined("regpath"))
                            {
                                alarm.regPath = val.regpath;
                            }

                            if (val.IsDefined("dctpath"))
                            {
                                alarm.fmPath = val.dctpath;
                            }
                        }
                        catch (Exception e)
                        {
                            System.Diagnostics.Trace.WriteLine("ClsRTAlarmListner Alarm Error:" + e.Message);
                        }
                        finally
                        {
                            // Because this runs in finally, the alarm is added even after a
                            // conversion error; RTAlarm is a struct, so the list stores a boxed
                            // copy of whatever was set before the failure.
                            alarms.Add(alarm);
                        }
                    }

                    // raise the level of event
                    RTAlarmReceived(this, new RTAlarmEventArgs(alarms));
                    break;

                default:
                    result = HttpStatusCode.BadRequest;
                    break;
            }

            return result;
        }
        
        private static string[] RTAlarmParam = { "cam", "msg" };

        /// <summary>
        /// Check compatibility for FSS server
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private bool checkRequest(IHttpRequest request)
        {
            // Check of User-Agent
            var result = true;
            // Every User-Agent value must start with the client prefix, and one mismatching value
            // rejects the request.
            var headers = request.Headers.GetValues(HTTP_HEADER_USER_AGENT);
            foreach (string header in headers)
            {
                if (!header.StartsWith(HTTP_HEADER_FSS_USER_AGENT_VALUE))
                {
                    result = false;
                }
            }
            // Check of URI
            if (request.UriParts[0] != CGISTART)
            {
                // Both checks always run, and either failure alone makes the request invalid.
                result = false;
            }

            return result;
        }

        /// <summary>
        /// One alarm entry: unit, guid and date come from the constructor, and the other fields
        /// stay null or 0 unless the matching JSON member is present.
        /// </summary>
        public struct RTAlarm
        {
            public string unit;
            public string guid;
            public string date;
            public string scare;
            public string regPath;
            public string fmPath;
            public int serverId;
            public int category;
            public string serverAddr;
            public RTAlarm(string ut, string gd, string dt)
            {
                unit = ut;
                guid = gd;
                date = dt;
                scare = null;
                regPath = null;
                fmPath = null;
                serverId = 0;
                category = 0;
                serverAddr = null;
            }
        }
        public struct RTAlarmDel
        {
            public string svid;
            public string matching_id;
            public RTAlarmDel(string sid, string mid)
            {
                svid = sid;
                matching_id = mid;
            }
        }
    }
}
