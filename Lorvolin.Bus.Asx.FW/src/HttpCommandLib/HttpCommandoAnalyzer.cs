/*
 * Turns an incoming HttpListenerRequest for a CGI-style control endpoint into a status code and a
 * typed command. The constructor does all of the work. It first matches the URL path against three
 * control paths, then validates the query string, and sets StatusCode to NotFound, BadRequest or
 * OK. Query parsing drops a trailing page parameter, lowercases the text, splits it on '&', and
 * picks a branch from the key of the first part; each branch fills the position list, alarm frame
 * list, screen count, group number, sequence number or interval and sets CgiType and CommandoTyep.
 * Small range checkers back each branch, any exception thrown during query parsing becomes a
 * rejection, and the read-only properties are read afterwards alongside StatusCode.
 */
using System;
using System.Net;
using System.Collections.Generic;
using Lorvolin.Bus.Asx.FW.APLogLib;
using Lorvolin.Bus.Asx.FW.Common;
using Lorvolin.Bus.Asx.FW.Common.LicenceKeyManage;

namespace Lorvolin.Bus.Asx.FW.HttpCommandLib
{
    /// <summary>
    /// HTTP コマンド認識変換モジュールクラス
    /// </summary>
    class HttpCommandoAnalyzer
    {
        /// <summary>
        /// メンバ変数
        /// </summary>
        private HttpListenerRequest _request;                  // Request情報
        /// <summary>
        /// Keeps this initial value until a query branch assigns DisplayControl, ApplicationControl
        /// or SystemControl, so it is unchanged on NotFound and on queries rejected before any
        /// branch assigns it, such as an unknown first key.
        /// </summary>
        private HttpCgiType         _httpCgiType = new HttpCgiType();
        /// <summary>
        /// Assigned exactly once, at the end of the constructor, from the combined result of the
        /// path check and the query check.
        /// </summary>
        private HttpStatusCode      _statusCode;               // ステータス
        /// <summary>
        /// Last path segment of the lowercased URL, set only when the path matches, for example
        /// "sysctl" or "sysctl.cgi"; the ".cgi" suffix is kept as received.
        /// </summary>
        private string              _commando;                 // コマンド
        private HttpCommandType     _commandType;              // コマンド種別
        /// <summary>
        /// Query text after the trailing page parameter is removed and the rest is lowercased,
        /// without the leading '?'; every key comparison in CheckQuery relies on this lowercase
        /// form.
        /// </summary>
        private string              _parameter;

        // 位置コマンドリスト
        private List<PosInfo> _posInfo = new List<PosInfo>();

        // アラームフレームコマンドリスト
        private List<AlarmFrameInfo> _alarmFrameInfo = new List<AlarmFrameInfo>();

        // 画面分割数コマンド
        private int _screenCount = 0;

        // グループ切替コマンド
        private int _groupNo = 0;
        /// <summary>
        /// Stays 0 unless a sequence-start query carries a gseq value that passes CheckSequenceNo
        /// (1 to 99999), so 0 here means no sequence number was given.
        /// </summary>
        private int _sequenceNo = 0;
        /// <summary>
        /// Starts at -1 and is overwritten only when an interval part is present and passes
        /// CheckInterval; since -1 is itself an accepted interval value, a caller cannot tell an
        /// omitted interval from an explicit interval=-1.
        /// </summary>
        private int _interval = -1;

        /// <summary>
        /// Statusプロパティ
        /// </summary>
        public HttpStatusCode StatusCode
        {
            get{ return _statusCode; }
        }

        /// <summary>
        /// CGI Typeプロパティ
        /// </summary>
        public HttpCgiType CgiType
        {
            get{ return _httpCgiType; }
        }

        /// <summary>
        /// Commandoプロパティ
        /// </summary>
        public string Commando
        {
            get { return _commando; }
        }
       
        /// <summary>
        /// Command Typeプロパティ
        /// </summary>
        public HttpCommandType CommandoTyep
        {
            get { return _commandType; }
        }
        
        /// <summary>
        /// Command Parameterプロパティ
        /// </summary>
        public string CommandoParameter
        {
            get { return _parameter; }
        }

        /// <summary>
        /// ポジション情報プロパティ
        /// </summary>
        public List<PosInfo> PosInfos
        {
            // Returns the internal list instance itself, so entries added by CheckQuery are
            // visible here, including ones left behind by a query that was later rejected.
            get{ return _posInfo; }
        }

        /// <summary>
        /// アラームフレーム情報プロパティ
        /// </summary>
        public List<AlarmFrameInfo> AlarmFrameInfos
        {
            get { return _alarmFrameInfo; }
        }

        /// <summary>
        /// 画面分割数プロパティ
        /// </summary>
        public int ScreenCount
        {
            // Set only by the screen command, after the count has matched the number of following
            // parts and passed CheckNumberOfScreens; otherwise it remains 0.
            get{ return _screenCount; }
        }

        /// <summary>
        /// グループ番号プロパティ
        /// </summary>
        public int GroupNo
        {
            get{ return _groupNo; }
        }

        /// <summary>
        /// シーケンス番号プロパティ
        /// </summary>
        public int SequenceNo
        {
            get{ return _sequenceNo; }
        }

        /// <summary>
        /// シーケンス間隔プロパティ
        /// </summary>
        public int Interval
        {
            // -1 when no interval part was given, otherwise 0, -1 or a value from 3 to 60 as
            // allowed by CheckInterval.
            get{ return _interval; }
        }

        /// <summary>
        /// HTTP REQUEST 文字列定義
        /// </summary>
        private const string HTTP_POS = "pos";
        /// <summary>
        /// The numbered position keys serve only as switch labels in CheckQuery for the first query
        /// part; the top number 64 matches the upper limit CheckPosNo applies when the MultiPicture
        /// option is present.
        /// </summary>
        private const string HTTP_POS1 = "pos1";
        private const string HTTP_POS2 = "pos2";
        private const string HTTP_POS3 = "pos3";
        private const string HTTP_POS4 = "pos4";
        private const string HTTP_POS5 = "pos5";
        private const string HTTP_POS6 = "pos6";
        private const string HTTP_POS7 = "pos7";
        private const string HTTP_POS8 = "pos8";
        private const string HTTP_POS9 = "pos9";
        private const string HTTP_POS10 = "pos10";
        private const string HTTP_POS11 = "pos11";
        private const string HTTP_POS12 = "pos12";
        private const string HTTP_POS13 = "pos13";
        private const string HTTP_POS14 = "pos14";
        private const string HTTP_POS15 = "pos15";
        private const string HTTP_POS16 = "pos16";
        private const string HTTP_POS17 = "pos17";
        private const string HTTP_POS18 = "pos18";
        private const string HTTP_POS19 = "pos19";
        private const string HTTP_POS20 = "pos20";
        private const string HTTP_POS21 = "pos21";
        private const string HTTP_POS22 = "pos22";
        private const string HTTP_POS23 = "pos23";
        private const string HTTP_POS24 = "pos24";
        private const string HTTP_POS25 = "pos25";
        private const string HTTP_POS26 = "pos26";
        private const string HTTP_POS27 = "pos27";
        private const string HTTP_POS28 = "pos28";
        private const string HTTP_POS29 = "pos29";
        private const string HTTP_POS30 = "pos30";
        private const string HTTP_POS31 = "pos31";
        private const string HTTP_POS32 = "pos32";
        private const string HTTP_POS33 = "pos33";
        private const string HTTP_POS34 = "pos34";
        private const string HTTP_POS35 = "pos35";
        private const string HTTP_POS36 = "pos36";
        private const string HTTP_POS37 = "pos37";
        private const string HTTP_POS38 = "pos38";
        private const string HTTP_POS39 = "pos39";
        private const string HTTP_POS40 = "pos40";
        private const string HTTP_POS41 = "pos41";
        private const string HTTP_POS42 = "pos42";
        private const string HTTP_POS43 = "pos43";
        private const string HTTP_POS44 = "pos44";
        private const string HTTP_POS45 = "pos45";
        private const string HTTP_POS46 = "pos46";
        private const string HTTP_POS47 = "pos47";
        private const string HTTP_POS48 = "pos48";
        private const string HTTP_POS49 = "pos49";
        private const string HTTP_POS50 = "pos50";
        private const string HTTP_POS51 = "pos51";
        private const string HTTP_POS52 = "pos52";
        private const string HTTP_POS53 = "pos53";
        private const string HTTP_POS54 = "pos54";
        private const string HTTP_POS55 = "pos55";
        private const string HTTP_POS56 = "pos56";
        private const string HTTP_POS57 = "pos57";
        private const string HTTP_POS58 = "pos58";
        private const string HTTP_POS59 = "pos59";
        private const string HTTP_POS60 = "pos60";
        private const string HTTP_POS61 = "pos61";
        private const string HTTP_POS62 = "pos62";
        private const string HTTP_POS63 = "pos63";
        private const string HTTP_POS64 = "pos64";
        /// <summary>
        /// The bare "alarm" prefix is five characters long, which is why CheckAlarmFrameQuery
        /// compares Substring(0, 5) and removes five characters before parsing the frame number.
        /// </summary>
        private const string HTTP_ALARM = "alarm";
        private const string HTTP_ALARM1 = "alarm1";
        private const string HTTP_ALARM2 = "alarm2";
        private const string HTTP_ALARM3 = "alarm3";
        private const string HTTP_ALARM4 = "alarm4";
        private const string HTTP_ALARM5 = "alarm5";
        private const string HTTP_ALARM6 = "alarm6";
        private const string HTTP_ALARM7 = "alarm7";
        private const string HTTP_ALARM8 = "alarm8";
        private const string HTTP_ALARM9 = "alarm9";
        private const string HTTP_ALARM10 = "alarm10";
        private const string HTTP_ALARM11 = "alarm11";
        private const string HTTP_ALARM12 = "alarm12";
        private const string HTTP_ALARM13 = "alarm13";
        private const string HTTP_ALARM14 = "alarm14";
        private const string HTTP_ALARM15 = "alarm15";
        private const string HTTP_ALARM16 = "alarm16";
        private const string HTTP_ALARM17 = "alarm17";
        private const string HTTP_ALARM18 = "alarm18";
        private const string HTTP_ALARM19 = "alarm19";
        private const string HTTP_ALARM20 = "alarm20";
        private const string HTTP_ALARM21 = "alarm21";
        private const string HTTP_ALARM22 = "alarm22";
        private const string HTTP_ALARM23 = "alarm23";
        private const string HTTP_ALARM24 = "alarm24";
        private const string HTTP_ALARM25 = "alarm25";
        private const string HTTP_ALARM26 = "alarm26";
        private const string HTTP_ALARM27 = "alarm27";
        private const string HTTP_ALARM28 = "alarm28";
        private const string HTTP_ALARM29 = "alarm29";
        private const string HTTP_ALARM30 = "alarm30";
        private const string HTTP_ALARM31 = "alarm31";
        private const string HTTP_ALARM32 = "alarm32";
        private const string HTTP_ALARM33 = "alarm33";
        private const string HTTP_ALARM34 = "alarm34";
        private const string HTTP_ALARM35 = "alarm35";
        private const string HTTP_ALARM36 = "alarm36";
        private const string HTTP_ALARM37 = "alarm37";
        private const string HTTP_ALARM38 = "alarm38";
        private const string HTTP_ALARM39 = "alarm39";
        private const string HTTP_ALARM40 = "alarm40";
        private const string HTTP_ALARM41 = "alarm41";
        private const string HTTP_ALARM42 = "alarm42";
        private const string HTTP_ALARM43 = "alarm43";
        private const string HTTP_ALARM44 = "alarm44";
        private const string HTTP_ALARM45 = "alarm45";
        private const string HTTP_ALARM46 = "alarm46";
        private const string HTTP_ALARM47 = "alarm47";
        private const string HTTP_ALARM48 = "alarm48";
        private const string HTTP_ALARM49 = "alarm49";
        private const string HTTP_ALARM50 = "alarm50";
        private const string HTTP_ALARM51 = "alarm51";
        private const string HTTP_ALARM52 = "alarm52";
        private const string HTTP_ALARM53 = "alarm53";
        private const string HTTP_ALARM54 = "alarm54";
        private const string HTTP_ALARM55 = "alarm55";
        private const string HTTP_ALARM56 = "alarm56";
        private const string HTTP_ALARM57 = "alarm57";
        private const string HTTP_ALARM58 = "alarm58";
        private const string HTTP_ALARM59 = "alarm59";
        private const string HTTP_ALARM60 = "alarm60";
        private const string HTTP_ALARM61 = "alarm61";
        private const string HTTP_ALARM62 = "alarm62";
        private const string HTTP_ALARM63 = "alarm63";
        private const string HTTP_ALARM64 = "alarm64";
        /// <summary>
        /// "cam" is a three-character prefix stripped before the camera number is parsed; "off" is
        /// shared by position parts (camera off, stored as 0) and alarm parts (frame effect off).
        /// </summary>
        private const string HTTP_CAM = "cam";
        private const string HTTP_CAMOFF = "off";
        private const string HTTP_SCREEN = "screen";
        private const string HTTP_GROUP = "group";
        private const string HTTP_GSEQ = "gseq";
        private const string HTTP_CMDSEQ = "cmdseq";
        /// <summary>
        /// These full "key=value" forms are compared against whole query parts, so "cmdseq=start"
        /// matches but "cmdseq=start2" or a part with extra text does not.
        /// </summary>
        private const string HTTP_CMDSEQ_START = "cmdseq=start";
        private const string HTTP_CMDSEQ_PAUSE = "cmdseq=pause";
        private const string HTTP_CMDSEQ_RESTART = "cmdseq=restart";
        private const string HTTP_INTERVAL = "interval";
        private const string HTTP_CMD = "cmd";
        private const string HTTP_CMD_STOP = "cmd=stop";
        private const string HTTP_CMD_RESTART = "cmd=restart";
        private const string HTTP_CMD_SHUTDOWN = "cmd=shutdown";
        /// <summary>
        /// Key of the trailing parameter that RemovesDummyParameter removes before any command
        /// parsing takes place.
        /// </summary>
        private const string HTTP_DUMMY = "page";

        /// <summary>
        /// Path constants are compared against the lowercased absolute path; CheckAbsolutePath also
        /// accepts the same paths with a ".cgi" suffix written inline.
        /// </summary>
        private const string CGI_URI_DISPCTL = "/cgi-bin/dispctl";
        private const string CGI_URI_SYSCTL = "/cgi-bin/sysctl";
        private const string CGI_URI_APPCTL = "/cgi-bin/appctl";

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="request">リクエスト情報</param>
        public HttpCommandoAnalyzer(HttpListenerRequest request)
        {
            // All parsing happens here in a fixed order: the path is checked first and the query
            // is examined only if the path matched, so an unknown path reports NotFound even when
            // its query would have been valid.
            APLog.Print("TRACE", APLog.LogLevel.Debug, 
                "HttpCommandoAnalyzer.HttpCommandoAnalyzer()");

            // リクエスト情報を保存
            _request = request;

            // URLの確認
            if (this.CheckAbsolutePath())
            {
                // クエリの確認
                if (this.CheckQuery())
                {
                    // OK only when the path is one of the six accepted forms and the query matched
                    // a command branch with all its parts in range.
                    _statusCode = HttpStatusCode.OK;
                }
                else
                {
                    // BadRequest means the path was recognized but the query failed; fields such
                    // as the position list, command type or sequence number may already hold
                    // partial values from the steps that ran before the failure.
                    _statusCode = HttpStatusCode.BadRequest;
                }
            }
            else
            {
                // NotFound is set without calling CheckQuery, so _parameter, the lists and every
                // number field keep their initial values.
                _statusCode = HttpStatusCode.NotFound;
            }
        }


        //-------------------<<Private Method>>-------------------//
        /// <summary>
        /// URL(Absolute path) の確認
        /// <remarks>
        /// CGIのパスが正しいか確認する
        /// </remarks>
        /// </summary>
        /// <returns>
        /// true  ：確認成功
        /// false ：確認失敗
        /// </returns>
        private bool CheckAbsolutePath()
        {
            // Accepts only six lowercased paths, for example "/cgi-bin/appctl" or
            // "/cgi-bin/appctl.cgi", records the final segment in _commando, and returns false for
            // anything else; an exception such as a missing Url also yields false.
            APLog.Print("TRACE", APLog.LogLevel.Debug, 
                "HttpCommandoAnalyzer.CheckAbsolutePath()");
            // The try turns any failure in reading or splitting the URL into false, so the
            // constructor reports NotFound instead of throwing to its caller.
            try
            {
                // URLを小文字に変換
                string tmpURI = _request.Url.AbsolutePath.ToLower();

                // 制御コマンドのパス判定
                // dispctl / sysctl / appctl（.cgi 付きも可）

                if (String.Compare(tmpURI, CGI_URI_DISPCTL, true) == 0 
                 || String.Compare(tmpURI, "/cgi-bin/dispctl.cgi", true) == 0
                 || String.Compare(tmpURI, CGI_URI_SYSCTL, true) == 0
                 || String.Compare(tmpURI, "/cgi-bin/sysctl.cgi", true) == 0
                 || String.Compare(tmpURI, CGI_URI_APPCTL, true) == 0
                 || String.Compare(tmpURI, "/cgi-bin/appctl.cgi", true) == 0)
                {
                    // cgiを切り分ける
                    // 例）sysctl.cgi又はsysctl
                    string[] tmpSplit = { };
                    // For "/cgi-bin/dispctl.cgi" the split yields "", "cgi-bin" and "dispctl.cgi";
                    // the leading empty element comes from the initial slash, which is why index 2
                    // holds the cgi name.
                    tmpSplit = tmpURI.Split('/');

                    // コマンドを保存（cgi）
                    _commando = tmpSplit[2];

                    // The path only proves a control endpoint was addressed: CgiType is decided
                    // later from the query, so for example a cmd=stop query sent to the dispctl
                    // path still becomes ApplicationControl.
                    return true;
                }

                // Reached for any other path, including extra segments or a trailing slash such as
                // "/cgi-bin/sysctl/", since the comparison is against the whole path.
                return false;
            }
            catch
            { return false; }
        }

        /// <summary>
        /// クエリの確認
        /// <remarks>
        /// コマンドパケットが正しいか確認する
        /// </remarks>
        /// </summary>
        /// <returns>
        /// true  ：確認成功
        /// false ：確認失敗
        /// </returns>
        private bool CheckQuery()
        {
            // Decides the command from the key of the first '&'-separated part and validates every
            // part the chosen branch expects. Any exception from int.Parse, Substring or array
            // indexing in this method or its helpers lands in the catch below and turns into
            // false, which the constructor reports as BadRequest.
            APLog.Print("TRACE", APLog.LogLevel.Debug, 
                "HttpCommandoAnalyzer.CheckQuery()");
            try
            {
                // クエリの取得
                _parameter = RemovesDummyParameter(_request.Url.Query);
                // Lowercasing happens after the page parameter is stripped, so the case-sensitive
                // == comparisons on keys later in the method still match mixed-case input like
                // "Pos1=Cam3".
                _parameter = _parameter.ToLower();

                // 受信クエリを解析する
                string[] split = { };
                // Example: "?screen=4&pos1=cam10&pos2=off&pos3=cam11&pos4=cam12" becomes five
                // parts, "screen=4" followed by four position parts; an empty query becomes a
                // single empty part.
                split = _parameter.TrimStart('?')
                                  .Split('&');

                // コマンドを切り分ける
                string[] splitEqualbar = { };
                // Only the key of the first part selects the branch; for "pos3=cam7&pos9=off" the
                // key is "pos3". An empty query gives the key "", which falls to the default
                // branch.
                splitEqualbar = split[0].Split('=');

                // Branches are: positions 17 to 64, positions 1 to 16, screen, group, the three
                // sequence keys, cmd, alarms 17 to 64, alarms 1 to 16, and a default that rejects
                // everything else.
                switch (splitEqualbar[0])
                {
                    // 画面分割下位コマンド受け取り情報
                    #region 画面分割下位コマンド
                    //ポジション切替えコマンドの17以上の下位コマンド受取り
                    case HTTP_POS17:
                    case HTTP_POS18:
                    case HTTP_POS19:
                    case HTTP_POS20:
                    case HTTP_POS21:
                    case HTTP_POS22:
                    case HTTP_POS23:
                    case HTTP_POS24:
                    case HTTP_POS25:
                    case HTTP_POS26:
                    case HTTP_POS27:
                    case HTTP_POS28:
                    case HTTP_POS29:
                    case HTTP_POS30:
                    case HTTP_POS31:
                    case HTTP_POS32:
                    case HTTP_POS33:
                    case HTTP_POS34:
                    case HTTP_POS35:
                    case HTTP_POS36:
                    case HTTP_POS37:
                    case HTTP_POS38:
                    case HTTP_POS39:
                    case HTTP_POS40:
                    case HTTP_POS41:
                    case HTTP_POS42:
                    case HTTP_POS43:
                    case HTTP_POS44:
                    case HTTP_POS45:
                    case HTTP_POS46:
                    case HTTP_POS47:
                    case HTTP_POS48:
                    case HTTP_POS49:
                    case HTTP_POS50:
                    case HTTP_POS51:
                    case HTTP_POS52:
                    case HTTP_POS53:
                    case HTTP_POS54:
                    case HTTP_POS55:
                    case HTTP_POS56:
                    case HTTP_POS57:
                    case HTTP_POS58:
                    case HTTP_POS59:
                    case HTTP_POS60:
                    case HTTP_POS61:
                    case HTTP_POS62:
                    case HTTP_POS63:
                    case HTTP_POS64:
                        // A first key of pos17 or higher is accepted only when the MultiPicture
                        // option is present; without it the command type is reset to None and the
                        // query is rejected before any part is parsed.
                        if (ConstantManager.OptionList.Contains(OptionFunction.MultiPicture))
                        {
                            _httpCgiType = HttpCgiType.DisplayControl;
                            _commandType = HttpCommandType.Pos;

                            // ポジションが正しいか確認する
                            for (int posCmdIndex = 0; posCmdIndex < split.Length; posCmdIndex++)
                            {
                                int posNo;
                                int camNo;
                                // Every part, including the first, must parse as posN=camM or
                                // posN=off; a single bad part such as "pos2=xyz" aborts the whole
                                // query, leaving earlier entries in _posInfo.
                                if (CheckPosQuery(split[posCmdIndex], out posNo, out camNo))
                                {
                                    _posInfo.Add(new PosInfo(posNo, camNo));
                                }
                                else
                                {
                                    return false;
                                }
                            }

                            // ポジションの重複を確認する
                            for (int posCmdIndex = 0; posCmdIndex <=_posInfo.Count; posCmdIndex++)
                            {
                                // Compares each pair of entries once; for "pos1=cam3&pos1=cam4"
                                // the positions at indexes 0 and 1 are both 1, so the query is
                                // rejected. The inner bound alone keeps indexes within the list.
                                for (int compareIndex = posCmdIndex + 1; compareIndex < _posInfo.Count; compareIndex++)
                                {
                                    if (_posInfo[posCmdIndex].position == _posInfo[compareIndex].position)
                                    {
                                        return false;
                                    }
                                }
                            }

                            // カメラ種の重複を確認する
                            for (int posCmdIndex = 0; posCmdIndex <= _posInfo.Count; posCmdIndex++)
                            {
                                for (int compareIndex = posCmdIndex + 1; compareIndex < _posInfo.Count; compareIndex++)
                                {
                                    // Camera numbers must be unique across positions except 0,
                                    // which stands for off; "pos1=off&pos2=off" passes, while
                                    // "pos1=cam3&pos2=cam3" is rejected.
                                    if ((_posInfo[posCmdIndex].camereNo == _posInfo[compareIndex].camereNo) && (_posInfo[posCmdIndex].camereNo != 0))
                                    {
                                        return false;
                                    }
                                }
                            }

                        }
                        else
                        {
                            // Setting None here separates this option-gated rejection from
                            // failures later in the branch, which leave the command type as Pos.
                            _commandType = HttpCommandType.None;
                            return false;
                        }
                        break;
                    #endregion

                    // ポジション切替えコマンドの16以下の下位コマンド受取り
                    case HTTP_POS1:
                    case HTTP_POS2:
                    case HTTP_POS3:
                    case HTTP_POS4:
                    case HTTP_POS5:
                    case HTTP_POS6:
                    case HTTP_POS7:
                    case HTTP_POS8:
                    case HTTP_POS9:
                    case HTTP_POS10:
                    case HTTP_POS11:
                    case HTTP_POS12:
                    case HTTP_POS13:
                    case HTTP_POS14:
                    case HTTP_POS15:
                    case HTTP_POS16:
                        // No option check is made for a first key of 1 to 16, but later parts may
                        // still name positions up to 64 when MultiPicture is present, because each
                        // part is ranged only by CheckPosNo.
                        _httpCgiType = HttpCgiType.DisplayControl;
                        _commandType = HttpCommandType.Pos;
                        // ポジションが正しいか確認する
                        for (int posCmdIndex = 0; posCmdIndex < split.Length; posCmdIndex++)
                        {
                            int posNo;
                            int camNo;
                            if (CheckPosQuery(split[posCmdIndex], out posNo, out camNo))
                            {
                                _posInfo.Add(new PosInfo(posNo, camNo));
                            }
                            else
                            {
                                return false;
                            }
                        }

                        // ポジションの重複を確認する
                        for (int posCmdIndex = 0; posCmdIndex <= _posInfo.Count; posCmdIndex++)
                        {
                            for (int compareIndex = posCmdIndex + 1; compareIndex < _posInfo.Count; compareIndex++)
                            {
                                if (_posInfo[posCmdIndex].position == _posInfo[compareIndex].position)
                                {
                                    return false;
                                }
                            }
                        }

                        // カメラ種の重複を確認する
                        for (int posCmdIndex = 0; posCmdIndex <= _posInfo.Count; posCmdIndex++)
                        {
                            for (int compareIndex = posCmdIndex + 1; compareIndex < _posInfo.Count; compareIndex++)
                            {
                                if ((_posInfo[posCmdIndex].camereNo == _posInfo[compareIndex].camereNo) && (_posInfo[posCmdIndex].camereNo != 0))
                                {
                                    return false;
                                }
                            }
                        }
                        break;

                    // 画面分割数切替コマンド
                    #region 画面分割数切替コマンド
                    case HTTP_SCREEN:

                        _httpCgiType = HttpCgiType.DisplayControl;
                        _commandType = HttpCommandType.Screen;
                        #region
                        // The screen count must equal the number of parts after the first:
                        // "screen=4" needs exactly four position parts, so split.Length must be 5.
                        // A missing value after '=' throws, which the catch turns into false.
                        if (int.Parse((splitEqualbar[1]))
                            == split.Length - 1)
                        {
                            // 画面分割数が正しいか確認する
                            if (CheckNumberOfScreens(int.Parse(splitEqualbar[1])))
                            {
                                // The count is stored before the position parts are checked, so a
                                // later failure leaves _screenCount set even though the status
                                // becomes BadRequest.
                                _screenCount = int.Parse((splitEqualbar[1]));

                                // ポジションが正しいか確認する
                                for (int posCmdIndex = 1; posCmdIndex < split.Length; posCmdIndex++)
                                {
                                    int posNo;
                                    int camNo;
                                    if (CheckPosQuery(split[posCmdIndex], out posNo, out camNo))
                                    {
                                        // Each position part must name its own slot in order: the
                                        // part at index 1 must be pos1, the part at index 2 must
                                        // be pos2, and so on, so "screen=4&pos2=cam1&..." is
                                        // rejected. This ordering is why the branch needs no
                                        // duplicate-position check.
                                        if (posNo == posCmdIndex)
                                        {
                                            PosInfo tmpPosInfo = new PosInfo(posNo, camNo);

                                            _posInfo.Add(tmpPosInfo);
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                            }
                            else
                            {
                                // NG
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                        #endregion
                        // カメラ種の重複を確認する
                        for (int posCmdIndex = 0; posCmdIndex <= _posInfo.Count; posCmdIndex++)
                        {
                            for (int compareIndex = posCmdIndex + 1; compareIndex < _posInfo.Count; compareIndex++)
                            {
                                // Same camera rule as the position branches: a camera number other
                                // than 0 may fill only one slot in the layout.
                                if ((_posInfo[posCmdIndex].camereNo == _posInfo[compareIndex].camereNo) && (_posInfo[posCmdIndex].camereNo != 0))
                                {
                                    return false;
                                }
                            }
                        }
                        break;
                    #endregion

                    // グループ先頭切替コマンド
                    #region グループ先頭切替コマンド
                    case HTTP_GROUP:

                        // A group command must stand alone; "group=3" passes while
                        // "group=3&pos1=cam1" is rejected before the type is set.
                        if (split.Length == 1)
                        {
                            _httpCgiType = HttpCgiType.DisplayControl;
                            _commandType = HttpCommandType.Group;
                            // グループ番号が正しいか確認する
                            if (CheckGroupNo(int.Parse(splitEqualbar[1])))
                            {
                                // The value is parsed twice, once for the range check and once for
                                // storage; both parses see the same text, so they give the same
                                // result.
                                _groupNo = int.Parse((splitEqualbar[1]));
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                        break;
                    #endregion

                    // シーケンス切替契機
                    case HTTP_GSEQ:
                    case HTTP_CMDSEQ:
                    case HTTP_INTERVAL:

                        // Sequence start accepts the cmdseq=start, gseq and interval parts in
                        // several orders, chosen by which key comes first. Pause and restart are
                        // accepted only as a lone cmdseq part.
                        _httpCgiType = HttpCgiType.DisplayControl;

                        switch (splitEqualbar[0])
                        {
                            #region cmdseq=start|pause|restart [& gseq=sequence番号[& interval=interval秒数]]
                            case HTTP_CMDSEQ://cmdseq=start|pause|restartのみ
                                // Pause and restart carry no parameters, so any extra part, as in
                                // "cmdseq=pause&gseq=1", rejects the query.
                                if (String.Compare(split[0], HTTP_CMDSEQ_PAUSE, true) == 0)
                                {
                                    if (split.Length == 1)
                                    {
                                        _commandType = HttpCommandType.SequencePause;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else if (String.Compare(split[0], HTTP_CMDSEQ_RESTART, true) == 0)
                                {
                                    if (split.Length == 1)
                                    {
                                        _commandType = HttpCommandType.SequenceRestart;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else if (String.Compare(split[0], HTTP_CMDSEQ_START, true) == 0)
                                {
                                    // Start with no further parts, plain "cmdseq=start", reaches
                                    // the final else and is rejected. A gseq part is required, and
                                    // an interval part is optional as the third part.
                                    _commandType = HttpCommandType.SequenceStart;
                                    if (split.Length == 2)//cmdseq=start&gseq=sequence番号
                                    {
                                        string[] splitSequence;
                                        splitSequence = split[1].Split('=');
                                        if (splitSequence[0] == HTTP_GSEQ)
                                        {
                                            if (CheckSequenceNo(int.Parse(splitSequence[1])))
                                            {
                                                _sequenceNo = int.Parse(splitSequence[1]);
                                            }
                                            else
                                            {
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else if (split.Length == 3)//cmdseq=start&gseq=sequence番号&interval=interval秒数
                                    {
                                        string[] splitSequence;
                                        string[] splitInterval;
                                        splitSequence = split[1].Split('=');
                                        // With three parts the gseq and interval parts may come in
                                        // either order after cmdseq=start; this branch handles
                                        // gseq second and the next one handles interval second.
                                        if (splitSequence[0] == HTTP_GSEQ)
                                        {
                                            if (CheckSequenceNo(int.Parse(splitSequence[1])))
                                            {
                                                _sequenceNo = int.Parse(splitSequence[1]);
                                                splitInterval = split[2].Split('=');
                                                if (splitInterval[0] == HTTP_INTERVAL)
                                                {
                                                    if (CheckInterval(int.Parse(splitInterval[1])))
                                                    {
                                                        _interval = int.Parse(splitInterval[1]);
                                                    }
                                                    else
                                                    {
                                                        return false;
                                                    }
                                                }
                                                else
                                                {
                                                    return false;
                                                }
                                            }
                                            else
                                            {
                                                return false;
                                            }
                                        }
                                        else if (splitSequence[0] == HTTP_INTERVAL)
                                        {
                                            // Here the interval part comes second, as in
                                            // "cmdseq=start&interval=10&gseq=5", which yields an
                                            // interval of 10 and a sequence number of 5.
                                            if (CheckInterval(int.Parse(splitSequence[1])))
                                            {
                                                _interval = int.Parse(splitSequence[1]);
                                                splitInterval = split[2].Split('=');
                                                if (splitInterval[0] == HTTP_GSEQ)
                                                {
                                                    if (CheckSequenceNo(int.Parse(splitInterval[1])))
                                                    {
                                                        _sequenceNo = int.Parse(splitInterval[1]);
                                                    }
                                                    else
                                                    {
                                                        return false;
                                                    }
                                                }
                                                else
                                                {
                                                    return false;
                                                }
                                            }
                                            else
                                            {
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {//それ以外のコマンドの場合
                                    return false;
                                }
                                break;
                            #endregion
                            #region gseq=sequence番号[&cmdseq=start|pause|restart][&interval=interval秒数]
                            case HTTP_GSEQ:
                                // With gseq first, the start keyword is required in the second or
                                // third position; a lone "gseq=5" is rejected by the final else.
                                _commandType = HttpCommandType.SequenceStart;
                                if (split.Length == 2)//gseq=sequence番号&cmdseq=start
                                {
                                    string[] splitSequence;
                                    splitSequence = split[0].Split('=');
                                    if (CheckSequenceNo(int.Parse(splitSequence[1])))
                                    {
                                        _sequenceNo = int.Parse(splitSequence[1]);
                                        // The empty branch is the success path: the start keyword
                                        // only has to be present, and the command type is already
                                        // set to SequenceStart above.
                                        if (String.Compare(split[1], HTTP_CMDSEQ_START, true) == 0)
                                        {
                                        }
                                        else
                                        {//それ以外のコマンドの場合
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else if (split.Length == 3)//gseq=sequence番号&cmdseq=start&interval=interval秒数
                                {
                                    string[] splitSequence;
                                    string[] splitInterval;
                                    splitSequence = split[0].Split('=');
                                    if (CheckSequenceNo(int.Parse(splitSequence[1])))
                                    {
                                        _sequenceNo = int.Parse(splitSequence[1]);
                                        if (String.Compare(split[1], HTTP_CMDSEQ_START, true) == 0)
                                        {
                                            splitInterval = split[2].Split('=');
                                            if (splitInterval[0] == HTTP_INTERVAL)
                                            {
                                                if (CheckInterval(int.Parse(splitInterval[1])))
                                                {
                                                    _interval = int.Parse(splitInterval[1]);
                                                }
                                                else
                                                {
                                                    return false;
                                                }
                                            }
                                            else
                                            {
                                                return false;
                                            }
                                        }
                                        else if (String.Compare(split[2], HTTP_CMDSEQ_START, true) == 0)//gseq=sequence番号&interval=interval秒数&cmdseq=start
                                        {
                                            // Handles "gseq=5&interval=10&cmdseq=start": the
                                            // interval is read from the middle part once the start
                                            // keyword has matched in the third position.
                                            splitInterval = split[1].Split('=');
                                            if (splitInterval[0] == HTTP_INTERVAL)
                                            {
                                                if (CheckInterval(int.Parse(splitInterval[1])))
                                                {
                                                    _interval = int.Parse(splitInterval[1]);
                                                }
                                                else
                                                {
                                                    return false;
                                                }
                                            }
                                            else
                                            {
                                                return false;
                                            }
                                        }
                                        else
                                        {//それ以外のコマンドの場合
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }

                                break;
                            #endregion
                            #region interval=interval秒数[&gseq=sequence番号][&cmdseq=start]
                            case HTTP_INTERVAL:
                                _commandType = HttpCommandType.SequenceStart;
                                // With interval first, all three parts are required, so
                                // "interval=10&cmdseq=start" without a gseq part is rejected.
                                if (split.Length == 3)
                                {
                                        string[] splitInterval;
                                        string[] splitSequence;
                                        splitInterval = split[0].Split('=');
                                        if (CheckInterval(int.Parse(splitInterval[1])))
                                        {
                                            _interval = int.Parse(splitInterval[1]);
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                        if (String.Compare(split[1], HTTP_CMDSEQ_START, true) == 0)//interval=interval秒数&cmdseq=start&gseq=sequence番号
                                        {
                                            splitSequence = split[2].Split('=');
                                            if (splitSequence[0] == HTTP_GSEQ)
                                            {
                                                if (CheckSequenceNo(int.Parse(splitSequence[1])))
                                                {
                                                    _sequenceNo = int.Parse(splitSequence[1]);
                                                }
                                                else
                                                {
                                                    return false;
                                                }
                                            }
                                            else
                                            {
                                                return false;
                                            }
                                        }
                                        else if (String.Compare(split[2], HTTP_CMDSEQ_START, true) == 0)//interval=interval秒数&gseq=sequence番号&cmdseq=start
                                        {
                                            splitSequence = split[1].Split('=');
                                            if (splitSequence[0] == HTTP_GSEQ)
                                            {
                                                if (CheckSequenceNo(int.Parse(splitSequence[1])))
                                                {
                                                    _sequenceNo = int.Parse(splitSequence[1]);
                                                }
                                                else
                                                {
                                                    return false;
                                                }
                                            }
                                            else
                                            {
                                                return false;
                                            }
                                        }
                                        else
                                        {//それ以外のコマンドの場合
                                            return false;
                                        }
                                }
                                else
                                {
                                    return false;
                                }
                                break;
                            #endregion
                        }
                        break;

                    // アプリケーション／システム制御コマンド
                    case HTTP_CMD:

                        // Application and system commands must stand alone. Only the three exact
                        // forms are accepted, and each sets its own CgiType: cmd=stop maps to
                        // ApplicationControl, while restart and shutdown map to SystemControl.
                        if (split.Length == 1)
                        {
                            if (String.Compare(split[0], HTTP_CMD_STOP, true) == 0)
                            {
                                _httpCgiType = HttpCgiType.ApplicationControl;
                                _commandType = HttpCommandType.ApplicationStop;
                            }
                            else if (String.Compare(split[0], HTTP_CMD_RESTART, true) == 0)
                            {
                                _httpCgiType = HttpCgiType.SystemControl;
                                _commandType = HttpCommandType.SystemRestart;
                            }
                            else if (String.Compare(split[0], HTTP_CMD_SHUTDOWN, true) == 0)
                            {
                                _httpCgiType = HttpCgiType.SystemControl;
                                _commandType = HttpCommandType.SystemShutdown;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                        break;

                    
                    // アラームフレーム下位コマンド受け取り情報
                    #region アラームフレーム下位コマンド
                    // アラームフレーム切替えコマンドの17以上の下位コマンド受取り
                    case HTTP_ALARM17:
                    case HTTP_ALARM18:
                    case HTTP_ALARM19:
                    case HTTP_ALARM20:
                    case HTTP_ALARM21:
                    case HTTP_ALARM22:
                    case HTTP_ALARM23:
                    case HTTP_ALARM24:
                    case HTTP_ALARM25:
                    case HTTP_ALARM26:
                    case HTTP_ALARM27:
                    case HTTP_ALARM28:
                    case HTTP_ALARM29:
                    case HTTP_ALARM30:
                    case HTTP_ALARM31:
                    case HTTP_ALARM32:
                    case HTTP_ALARM33:
                    case HTTP_ALARM34:
                    case HTTP_ALARM35:
                    case HTTP_ALARM36:
                    case HTTP_ALARM37:
                    case HTTP_ALARM38:
                    case HTTP_ALARM39:
                    case HTTP_ALARM40:
                    case HTTP_ALARM41:
                    case HTTP_ALARM42:
                    case HTTP_ALARM43:
                    case HTTP_ALARM44:
                    case HTTP_ALARM45:
                    case HTTP_ALARM46:
                    case HTTP_ALARM47:
                    case HTTP_ALARM48:
                    case HTTP_ALARM49:
                    case HTTP_ALARM50:
                    case HTTP_ALARM51:
                    case HTTP_ALARM52:
                    case HTTP_ALARM53:
                    case HTTP_ALARM54:
                    case HTTP_ALARM55:
                    case HTTP_ALARM56:
                    case HTTP_ALARM57:
                    case HTTP_ALARM58:
                    case HTTP_ALARM59:
                    case HTTP_ALARM60:
                    case HTTP_ALARM61:
                    case HTTP_ALARM62:
                    case HTTP_ALARM63:
                    case HTTP_ALARM64:
                        // Like the high position branch, a first key of alarm17 or higher needs
                        // the MultiPicture option; without it the command type becomes None and
                        // the query is rejected.
                        if (ConstantManager.OptionList.Contains(OptionFunction.MultiPicture))
                        {
                            _httpCgiType = HttpCgiType.DisplayControl;
                            _commandType = HttpCommandType.AlarmFrame;

                            // アラームフレームが正しいか確認する
                            for (int alarmCmdIndex = 0; alarmCmdIndex < split.Length; alarmCmdIndex++)
                            {
                                int frameNo;
                                uint colorCode;
                                bool colorEffect;
                                // Every part must be an alarm part. Frames are appended in query
                                // order with no duplicate check, so a repeated frame number
                                // produces two entries in the list.
                                if (CheckAlarmFrameQuery(split[alarmCmdIndex], out frameNo, out colorCode, out colorEffect))
                                {
                                    _alarmFrameInfo.Add(new AlarmFrameInfo(frameNo, colorCode, colorEffect));
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            _commandType = HttpCommandType.None;
                            return false;
                        }
                        break;
                    #endregion

                    // アラームフレーム切替えコマンドの16以下の下位コマンド受取り
                    case HTTP_ALARM1:
                    case HTTP_ALARM2:
                    case HTTP_ALARM3:
                    case HTTP_ALARM4:
                    case HTTP_ALARM5:
                    case HTTP_ALARM6:
                    case HTTP_ALARM7:
                    case HTTP_ALARM8:
                    case HTTP_ALARM9:
                    case HTTP_ALARM10:
                    case HTTP_ALARM11:
                    case HTTP_ALARM12:
                    case HTTP_ALARM13:
                    case HTTP_ALARM14:
                    case HTTP_ALARM15:
                    case HTTP_ALARM16:
                        // For a first key of 1 to 16 no option check is made; later parts are
                        // still ranged by CheckPosNo, whose upper limit depends on the
                        // MultiPicture option.
                        _httpCgiType = HttpCgiType.DisplayControl;
                        _commandType = HttpCommandType.AlarmFrame;

                        // アラームフレームが正しいか確認する
                        for (int alarmCmdIndex = 0; alarmCmdIndex < split.Length; alarmCmdIndex++)
                        {
                            int frameNo;
                            uint colorCode;
                            bool colorEffect;
                            if (CheckAlarmFrameQuery(split[alarmCmdIndex], out frameNo, out colorCode, out colorEffect))
                            {
                                _alarmFrameInfo.Add(new AlarmFrameInfo(frameNo, colorCode, colorEffect));
                            }
                            else
                            {
                                return false;
                            }
                        }
                        break;

                    // 想定外
                     #region 想定外
                    default:
                        // エラー発生
                        _commandType = HttpCommandType.None;
                        // Unknown first keys, including the empty key of an empty query and a bare
                        // "pos" or "alarm" without a number, end here with the type reset to None.
                        return false;
                    #endregion
                }

                return true;
            }
            catch (Exception e)
            {
                // Parse errors from anywhere in the method land here, for example int.Parse on
                // "screen=abc" or a missing value after '=', so malformed input gives BadRequest
                // instead of an exception.
                APLog.Print("TRACE", APLog.LogLevel.Debug,
                    "HttpCommandoAnalyzer.CheckPosQuery() Err=" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// ポジションクエリの確認
        /// <remarks>
        /// ポジションコマンドの情報が正しいか確認する
        /// </remarks>
        /// </summary>
        /// <param name="posQuery">
        /// ポジション情報
        /// </param>
        /// <returns>
        /// true  ：確認成功
        /// false ：確認失敗
        /// </returns>
        private bool CheckPosQuery(string posQuery, out int posNo, out int cameraNo)
        {
            // Parses one "posN=camM" or "posN=off" part into a position and camera number, with a
            // camera number of 0 for off. Both outputs are zeroed first, so they hold 0 on any
            // false return. Exceptions from Substring or int.Parse are not caught here and reach
            // CheckQuery's catch.
            APLog.Print("TRACE", APLog.LogLevel.Debug,
                "HttpCommandoAnalyzer.CheckPosQuery()");
            posNo = 0;
            cameraNo = 0;

            // 受信クエリを解析する
            string[] split = { };
            split = posQuery.Split('=');

            // Exactly one '=' is required; "pos1" with no value or "pos1=cam1=x" is rejected.
            if (split.Length != 2)
            {
                return false;
            }

            // ポジションNo
            if (String.Compare(split[0].Substring(0, 3), HTTP_POS, true) == 0)
            {
                // ポジションNo
                if (CheckPosNo(int.Parse(split[0].Remove(0, 3))))
                {
                    // For "pos12=cam7" the first three characters are removed, leaving "12", which
                    // must lie within CheckPosNo's range: 1 to 16, or 1 to 64 with MultiPicture.
                    posNo = int.Parse(split[0].Remove(0, 3));
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            // カメラNo
            if (String.Compare(split[1].Substring(0, 3), HTTP_CAM, true) == 0)
            {
                // カメラNo
                if (CheckCamNo(int.Parse(split[1].Remove(0, 3))))
                {
                    // "cam00042" parses to 42, since int.Parse accepts leading zeros; the result
                    // must lie between 1 and 99999.
                    cameraNo = int.Parse(split[1].Remove(0, 3));
                }
                else
                {
                    return false;
                }
            }
            else if (split[1] == HTTP_CAMOFF)
            {
                // A value that does not start with "cam" is accepted only as exactly "off". A
                // value shorter than three characters makes Substring throw, which CheckQuery's
                // catch turns into a rejection.
                cameraNo = 0;
                // カメラオフとする
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// アラームフレーム情報の確認
        /// <remarks>
        /// アラームフレームコマンドの情報が正しいか確認する
        /// </remarks>
        /// </summary>
        /// <param name="frameQuery">
        /// アラームフレーム情報
        /// </param>
        /// <returns>
        /// true  ：確認成功
        /// false ：確認失敗
        /// </returns>
        private bool CheckAlarmFrameQuery(string frameQuery, out 
            int frameNo, out uint frameColor, out bool frameEffect)
        {
            // Parses one "alarmN=off" or "alarmN=%23RRGGBB"-style part into a frame number, a
            // color and an effect flag. Outputs are reset first, so an off frame reports color 0
            // and effect false. Exceptions outside the color conversion reach CheckQuery's catch.
            APLog.Print("TRACE", APLog.LogLevel.Debug,
                "HttpCommandoAnalyzer.CheckAlarmFrameQuery()");
            frameNo = 0;
            frameColor = 0;
            frameEffect = false;

            // 受信クエリを解析する
            string[] split = { };
            split = frameQuery.Split('=');

            if (split.Length != 2)
            {
                return false;
            }

            // アラームNO
            if (string.Compare(split[0].Substring(0, 5),
                 HTTP_ALARM, true) == 0)
            {
                // アラームNo
                if (CheckPosNo(int.Parse(split[0].Remove(0, 5))))
                {
                    // The frame number is ranged by CheckPosNo, so alarm frames share the position
                    // limits of 1 to 16, or 1 to 64 with MultiPicture.
                    frameNo = int.Parse(split[0].Remove(0, 5));
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            // "off" turns the frame effect off and leaves the color at 0.
            if (split[1] == HTTP_CAMOFF)
            {
                frameEffect = false;
                // フレームオフとする
            }
            else
            {
                // "%23" is the percent-encoded '#', which is how a '#' in the color value appears
                // in the query text read from the Url; it must start the value, so "ff%23..." is
                // rejected.
                int nIndex = split[1].IndexOf("%23");
                if (nIndex == 0)
                {
                    try
                    {

                        string strTemp = split[1].Substring(nIndex + 3);
                        // The text after "%23" is read as hexadecimal: "%23ff0000" gives 0xFF0000,
                        // which is 16711680.
                        frameColor = Convert.ToUInt32(strTemp, 16);
                        frameEffect = true;
                    }
                    catch (Exception e)
                    {
                        // Non-hex text, or a value too large for a uint such as nine hex digits,
                        // throws during conversion; it is logged here and the part is rejected.
                        APLog.Print("TRACE", APLog.LogLevel.Debug, "HttpCommandoAnalyzer.CheckAlarmFrameQuery() data="
                        + split[1].ToString() + " ★Exception = " + e.ToString());
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// ポジション番号の範囲確認
        /// <remarks>
        /// ポジション番号が正しいか確認する
        /// </remarks>
        /// </summary>
        /// <param name="posNo">
        /// ポジション番号
        /// </param>
        /// <returns>
        /// true  ：正しい
        /// false ：正しくない
        /// </returns>
        private bool CheckPosNo(int posNo)
        {
            // The upper bound depends on the MultiPicture option, which is read on every call: 64
            // with the option and 16 without it. The lower bound is always 1.
            int _max = 1;

            if (ConstantManager.OptionList.Contains(OptionFunction.MultiPicture))
            {
                _max = 64;
            }
            else
            {
                _max = 16;
            }

            // ポジション番号1～16（マルチ画面時は1～64）の範囲で正しいとする
            if (posNo >= 1 && posNo <= _max)
            {
                return true;
            }
            else
            {
                // エラー
                return false;
            }
        }

        /// <summary>
        /// CAM番号の範囲確認
        /// <remarks>
        /// CAM番号が正しいか確認する
        /// </remarks>
        /// </summary>
        /// <param name="camNo">
        /// カメラ番号
        /// </param>
        /// <returns>
        /// true  ：正しい
        /// false ：正しくない
        /// </returns>
        private bool CheckCamNo(int camNo)
        {
            // Camera numbers from 1 to 99999 are accepted; 0 is rejected here because a camera-off
            // slot is written as "off" rather than "cam0".
            if (camNo >= 1 && camNo <= 99999)
            {
                // カメラ番号1～99999の範囲で正しいとする
                return true;
            }
            else
            {
                // エラー
                return false;
            }
        }

        /// <summary>
        /// 画面分割数の範囲確認
        /// <remarks>
        /// 画面分割数が正しいか確認する
        /// 1，4，6，9，16
        /// </remarks>
        /// </summary>
        /// <param name="numberOfScreens">
        /// 画面分割数
        /// </param>
        /// <returns>
        /// true  ：正しい
        /// false ：正しくない
        /// </returns>
        private bool CheckNumberOfScreens(int numberOfScreens)
        {
            // With MultiPicture the accepted layouts add 25, 36, 49 and 64 to the base set of 1,
            // 4, 6, 9 and 16; any other count, such as 8, is rejected.
            if (ConstantManager.OptionList.Contains(OptionFunction.MultiPicture))
            {
                // 画面分割数1，4，6，9，16，25，36，49，64で正しいとする
                switch (numberOfScreens)
                {
                    case 1:
                    case 4:
                    case 6:
                    case 9:
                    case 16:
                    case 25:
                    case 36:
                    case 49:
                    case 64:
                        return true;

                    // 想定外
                    default:
                        // エラー
                        return false;
                }
            }
            else
            {
                // 画面分割数1，4，6，9，16で正しいとする
                switch (numberOfScreens)
                {
                    case 1:
                    case 4:
                    case 6:
                    case 9:
                    case 16:
                        return true;

                    // 想定外
                    default:
                        // エラー
                        return false;
                }
            }
        }

        /// <summary>
        /// グループ番号の範囲確認
        /// <remarks>
        /// グループ番号が正しいか確認する
        /// </remarks>
        /// </summary>
        /// <param name="groupNo">
        /// グループ番号
        /// </param>
        /// <returns>
        /// true  ：正しい
        /// false ：正しくない
        /// </returns>
        private bool CheckGroupNo(int groupNo)
        {
            // Group numbers from 1 to 99999 are accepted; 0 and negative values fail.
            if (groupNo >= 1 && groupNo <= 99999)
            {
                // グループ番号1～99999の範囲で正しいとする
                return true;
            }
            else
            {
                // エラー
                return false;
            }
        }
        /// <summary>
        /// シーケンス番号の範囲確認
        /// <remarks>
        /// シーケンス番号が正しいか確認する
        /// </remarks>
        /// </summary>
        /// <param name="sequenceNo">
        /// シーケンス番号
        /// </param>
        /// <returns>
        /// true  ：正しい
        /// false ：正しくない
        /// </returns>
        private bool CheckSequenceNo(int sequenceNo)
        {
            // Sequence numbers from 1 to 99999 are accepted, so the default _sequenceNo of 0 never
            // comes from a validated part.
            if (sequenceNo >= 1 && sequenceNo <= 99999)
            {
                // シーケンス番号1～99999の範囲で正しいとする
                return true;
            }
            else
            {
                // エラー
                return false;
            }
        }
        /// <summary>
        /// シーケンス間隔の範囲確認
        /// <remarks>
        /// シーケンス間隔が正しいか確認する
        /// </remarks>
        /// </summary>
        /// <param name="interval">
        /// シーケンス間隔
        /// </param>
        /// <returns>
        /// true  ：正しい
        /// false ：正しくない
        /// </returns>
        private bool CheckInterval(int interval)
        {
            // Accepts 3 to 60, plus the two values -1 and 0; so 2 and 61 fail, as do all negatives
            // other than -1.
            if ((interval >= 3 && interval <= 60)
                || interval == -1 || interval == 0)
            {
                // シーケンス間隔3～60、-1、0以外は異常
                return true;
            }
            else
            {
                // エラー
                return false;
            }
        }
        /// <summary>
        /// 消す条件
        /// <remarks>
        /// ブラウザで動作させる。
        /// 　詳細フィールドを開く
        /// 　詳細フィールドのパラメータ設定ボタンに
        /// 　設定値を入力（バルーンタイトルをコマンドと同じものを input:submit）
        /// 　ブラウザでパラメータ設定ボタンを押下すると、指定コマンドより後ろに「&amp;page=時刻データ」が付加される。
        /// </remarks>
        /// </summary>
        /// <param name="query">
        ///  クエリ情報
        /// </param>
        /// <returns>
        /// ダミーパラメータを除いたクエリ
        /// </returns>
        private string RemovesDummyParameter(string query)
        {
            // Drops a final "page=<number>" part and returns the rest joined by '&', without the
            // leading '?'. Only the last part is examined, so a page parameter elsewhere in the
            // query is left in place.
            string tmpQuery = string.Empty;

            // Differential processing of login page and setting page
            query = query.TrimStart('?');
            string[] tmpSplit = query.Split('&');
            // For "?pos1=cam1&page=123" the last part is "page=123", split into the key "page" and
            // the value "123".
            string[] tmpDummy = tmpSplit[tmpSplit.Length - 1].Split('=');

            if (string.Compare(tmpDummy[0], HTTP_DUMMY, true) == 0)
            {
                // The page value must parse as a long; otherwise the exception reaches
                // CheckQuery's catch and the request is rejected. A missing value, as in a bare
                // "page", throws as well.
                long tmpTime = long.Parse(tmpDummy[1]);
                for (int i = 0; i < tmpSplit.Length - 1; i++)
                {
                    // Rebuilds the query from every part except the last:
                    // "pos1=cam1&pos2=off&page=123" becomes "pos1=cam1&pos2=off" once the trailing
                    // '&' is trimmed.
                    tmpQuery += tmpSplit[i] + "&";
                }
                tmpQuery = tmpQuery.TrimEnd('&');
            }
            else
            {
                // Without a trailing page part the query is returned as-is, apart from the leading
                // '?' removed above.
                tmpQuery = query;
            }

            return tmpQuery;
        }
    }
}
