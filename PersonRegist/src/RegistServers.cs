namespace PersonRegist
{
    /// <summary>
    /// 全サーバーへの登録: one person's registration, posted to every server by the registration window. Kept apart
    /// from the window, which needs WPF.
    /// </summary>
    public static class RegistServers
    {
        /// <summary>
        /// Posts the registration to every server, the request of the server's interface version. Returns the first
        /// accepted answer, "" when none accepted; error tells whether a server refused, header holding its status.
        /// </summary>
        public static string Post(string json2Str, string json4Str, string json5Str, string json6Str, InterfaceHeader header, out bool error)
        {
            JsonUtil js = new JsonUtil();
            string str = null;
            // FMUnitVersion is overwritten with each server's version while posting,
            // so the value from before the loop is saved here and restored after the
            // last server.
            int backup = CommonUtil.SettingNotifyItem.FMUnitVersion;
            error = false;
            string jsonStr = "";
            string responseJsonStr = "";
            foreach (XmlConfig.ServerInfo si in XmlConfig.GetAllServer())
            {
                // A server that reports version 0 is skipped and receives no request.
                int version = CommonUtil.GetServerVersion(si.IpAddr, si.Port);
                if (version != 0)
                {
                    CommonUtil.SettingNotifyItem.FMUnitVersion = version;
                    // The payload is chosen by version band: 650 gets json6Str, 550
                    // gets json5Str, 450 gets json4Str and 399 gets json2Str. All four
                    // are built once by the caller from the same registration.
                    if (version >= 600)
                    {
                        str = json6Str;
                    }
                    else if (version >= 500)
                    {
                        str = json5Str;
                    }
                    else if (version >= 400)
                    {
                        str = json4Str;
                    }
                    else
                    {
                        str = json2Str;
                    }

                    string url = CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_REGISTER_IMG2, si.IpAddr, si.Port);
                    InterfaceHeader header2 = new InterfaceHeader();
                    jsonStr = js.PostJson(url, str, header2);
                    if (FaceMatchingConst.RES_NG == header2.XStatus[0])
                    {
                        // A rejecting server sets error and copies its status and
                        // error code into header. A later rejection overwrites an
                        // earlier one, so only the last is shown.
                        error = true;
                        try
                        {
                            if (header2.XStatus != null)
                            {
                                header.XStatus = new string[] { header2.XStatus[0] };
                            }
                            if (header2.XErrorCode != null)
                            {
                                header.XErrorCode = new string[] { header2.XErrorCode[0] };
                            }
                        }
                        catch { }
                    }
                    else
                    {
                        // Only the first successful response is kept. It supplies the
                        // id and registration date used to rebuild personData below,
                        // and later successful responses are dropped.
                        if (responseJsonStr == "")
                        {
                            responseJsonStr = jsonStr;
                        }
                    }
                }
            }
            CommonUtil.SettingNotifyItem.FMUnitVersion = backup;
            return responseJsonStr;
        }
    }
}
