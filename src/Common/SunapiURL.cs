/*
 * Holds camera request paths as string constants: SUNAPI system and media CGI paths under
 * /stw-cgi, one /init-cgi status check, and the Wise AI configuration and search routes under
 * /opensdk/WiseAI. Every value starts with a slash and has no scheme, host or port, so a device
 * base address has to be joined in front before a request is sent. Entries containing {0}, {1} and
 * so on are composite format templates to fill with string.Format, and entries without
 * placeholders are used as they stand. No string includes the HTTP verb, so routes that share a
 * path can differ only in the method sent with them.
 */
namespace WiseDetector.Common
{
    /// <summary>
    /// With no access modifier the class is internal, and it holds only const members, so nothing
    /// needs to create an instance: values are read as SunapiURL.Name, and the C# compiler copies
    /// each const into the code that reads it. The placeholder index sets the argument order, and
    /// that order differs between entries. GetRtspUrl takes the channel first and the profile
    /// second, so string.Format(GetRtspUrl, 0, 2) ends in "Channel=0&amp;...&amp;Profile=2".
    /// AddProfile takes the name first and the channel second. Arguments are inserted as plain text
    /// with no URL escaping, and passing too few makes string.Format throw FormatException.
    /// </summary>
    class SunapiURL
    {
        /// <summary>
        /// Wise AI 開發API之URL
        /// </summary>
        public const string initcgi = "/init-cgi/pw_init.cgi?msubmenu=statuscheck&action=view";
        /// <summary>
        /// 獲取裝置資訊
        /// </summary>
        public const string GetDeviceInfo = "/stw-cgi/system.cgi?msubmenu=deviceinfo&action=view";
        /// <summary>
        /// 獲取ONVIF’s SUNAPI 能力
        /// </summary>
        public const string GetAttributesCgis = "/stw-cgi/attributes.cgi";
        /// <summary>
        /// 獲取Wise AI的能力
        /// </summary>
        public const string GetAttributesOpenAppCgis = "/opensdk/WiseAI/configuration/capability";
        /// <summary>
        /// 獲取RTSP URL
        /// </summary>
        public const string GetRtspUrl = "/stw-cgi/media.cgi?msubmenu=streamuri&action=view&Channel={0}&MediaType=Live&Mode=Full&StreamType=RTPUnicast&TransportProtocol=TCP&RTSPOverHTTP=False&Profile={1}";
        /// <summary>
        /// 獲取視訊設定檔
        /// </summary>
        public const string GetProfile = "/stw-cgi/media.cgi?msubmenu=videoprofile&action=view&Channel={0}";
        /// <summary>
        /// 新增視訊設定檔
        /// </summary>
        public const string AddProfile = "/stw-cgi/media.cgi?msubmenu=videoprofile&action=add&Name={0}&EncodingType=H264&Resolution=1920x1080&FrameRate=15&H264.GOVLength=15&Channel={1}";
        /// <summary>
        /// 修改視訊設定檔(FrameRate, GOVLength)
        /// </summary>
        public const string UpdateProfile = "/stw-cgi/media.cgi?msubmenu=videoprofile&action=update&FrameRate=10&H264.GOVLength=10&Channel={0}&Profile={1}";
        /// <summary>
        /// RSA key 產生
        /// </summary>
        public const string ConfigurationKeyRSAGetUrl = "/opensdk/WiseAI/configuration/rsa?format={0}";
        /// <summary>
        /// API模型深度學習ID
        /// </summary>
        public const string ConfigurationValueEachParamsSettingGetUrl = "/opensdk/WiseAI/configuration/commonanalyticssettings/options?channel={0}";
        /// <summary>
        /// 建立公共參數
        /// </summary>
        public const string ConfigurationCommonAnalyticsSettingPutUrl = "/opensdk/WiseAI/configuration/commonanalyticssettings";
        /// <summary>
        /// 目前UTC
        /// </summary>
        public const string ConfigurationUtcDateTimeGetUrl = "/opensdk/WiseAI/configuration/date";
        /// <summary>
        /// 獲取配置參數
        /// </summary>
        public const string ConfigurationCommonAnalyticsSettingGetUrl = "/opensdk/WiseAI/configuration/commonanalyticssettings?channel={0}";
        /// <summary>
        /// Same path as ConfigurationRestoreAppSettingPostUrl and
        /// ConfigurationRestoreAppSettingGetUrl, with no query and no placeholders, so the three
        /// strings can only be told apart by the HTTP method used with them. Editing this value
        /// changes only this constant; the other two keep their own copy of the path.
        /// </summary>
        public const string ConfigurationResetDefaultStateDelUrl = "/opensdk/WiseAI/configuration/settings";
        /// <summary>
        /// 刪除模型
        /// </summary>
        public const string ConfigurationDelModelDataDelUrl = "/opensdk/WiseAI/configuration/wisedetector/model?modelID={0}&channel={1}";
        /// <summary>
        /// Takes a single argument, the model ID, as {0}, while ConfigurationDelModelDataDelUrl
        /// just above also needs a channel as {1}. If a channel is passed here as a second
        /// argument, string.Format ignores it and the result carries only modelID.
        /// </summary>
        public const string ConfigurationDelModelDataPutUrl = "/opensdk/WiseAI/configuration/wisedetector/model?modelID={0}";
        /// <summary>
        /// Identical text to ConfigurationDelModelDataPutUrl, so the two differ only by name, and
        /// editing one does not change the other. The same model path with a channel query instead
        /// of a model ID appears in GetConfigurationWisedetectorModelUrl and
        /// ConfigurationWisedetectorModelGETUrl, which take the channel as their only argument.
        /// </summary>
        public const string ConfigurationDelModelDataGetUrl = "/opensdk/WiseAI/configuration/wisedetector/model?modelID={0}";
        /// <summary>
        /// 獲取WiseDetector屬性
        /// </summary>
        public const string ConfigurationOptionsGetUrl = "/opensdk/WiseAI/configuration/wisedetector/options?channel={0}";
        /// <summary>
        /// Has no query string and no braces, so it names no channel and can be used without
        /// string.Format. ConfigurationChannelGetUrl uses the same path but adds channel={0}, so
        /// the two are not interchangeable when a channel must be named in the URL.
        /// </summary>
        public const string ConfigurationChannelPutUrl = "/opensdk/WiseAI/configuration/wisedetector";
        /// <summary>
        /// 獲取WiseDetector屬性
        /// </summary>
        public const string ConfigurationChannelGetUrl = "/opensdk/WiseAI/configuration/wisedetector?channel={0}";
        /// <summary>
        /// 刪除獲取物件類目資料
        /// </summary>
        public const string ConfigurationCountingDataDelUrl = "/opensdk/WiseAI/configuration/objectcounting/data?channel={0}";
        /// <summary>
        /// 获取配置对象记帐数据选项
        /// </summary>
        public const string ConfigurationCountingDataReportingGetUrl = "/opensdk/WiseAI/configuration/objectcounting/report/options?channel={0}";
        /// <summary>
        /// 恢复应用出厂状态
        /// </summary>
        public const string ConfigurationRestoreAppSettingPostUrl = "/opensdk/WiseAI/configuration/settings";
        /// <summary>
        /// Third constant holding the /opensdk/WiseAI/configuration/settings path, after
        /// ConfigurationResetDefaultStateDelUrl and ConfigurationRestoreAppSettingPostUrl, so only
        /// the request method separates their use. PostConfigurationWisedetectorModelUrl and
        /// ConfigurationWisedetectorModelPOSTUrl are also identical: both take the channel as {0}
        /// and the object name as {1}. With format arguments 1 and "car" they give
        /// "...model?channel=1&amp;objectName=car".
        /// </summary>
        public const string ConfigurationRestoreAppSettingGetUrl = "/opensdk/WiseAI/configuration/settings";
        /// <summary>
        /// 開啟AI事件功能(在SearchObjectCountingSearch之前呼叫) 
        /// </summary>
        public const string SearchCapability = "/opensdk/WiseAI/search/capability?channel={0}";
        /// <summary>
        /// Event log 搜尋
        /// </summary>
        public const string SearchEventLog = "/opensdk/WiseAI/search/eventlog?channel={0}&type={1}&fromDate={2}&toDate={3}";
        /// <summary>
        /// system log 搜尋
        /// </summary>
        public const string SearchSystemLog = "/opensdk/WiseAI/search/systemlog?type={0}&fromDate={1}&toDate={2}";
        /// <summary>
        /// 查詢居功計數事件
        /// </summary>
        public const string SearchObjectCounting = "/opensdk/WiseAI/search/objectcounting?channel={0}&fromDate={1}&toDate={2}&index={3}";
        /// <summary>
        /// 搜尋查詢
        /// </summary>
        public const string SearchObjectCountingSearch = "/opensdk/WiseAI/search/objectcounting/{0}";
        /// <summary>
        /// 查詢取消
        /// </summary>
        public const string SearchObjectCountingSearchCancel = "/opensdk/WiseAI/search/objectcounting/{0}/cancel";
        /// <summary>
        /// 要求對象計數資料
        /// </summary>
        public const string SearchObjectCountingSearchResults = "/opensdk/WiseAI/search/objectcounting/{0}/results?includeAIData={1}";
        /// <summary>
        /// 根據搜索結果索引和通道，獲取用於物件計數的影像
        /// </summary>
        public const string SearchObjectCountingCheck = "/opensdk/WiseAI/search/objectcounting/check?channel={0}&index={1}&includeAIData={2}";
        /// <summary>
        /// 服务支持获得通道。
        /// </summary>
        public const string GetLstServicesSupportedUrl = "/opensdk/WiseAI/configuration/getservices?channel={0}&includeDetails={1}";
        /// <summary>
        /// AI設定運作功能–(1)
        /// </summary>
        public const string ConfigurationCapabilityUrl = "/opensdk/WiseAI/configuration/capability?channel={0}";
        /// <summary>
        /// AI設定運作功能–(2)
        /// </summary>
        public const string ConfigurationObjectdetectionUrl = "/opensdk/WiseAI/configuration/objectdetection?channel={0}";
        /// <summary>
        /// AI設定運作功能–(2)
        /// </summary>
        public const string ConfigurationObjectdetectionPutUrl = "/opensdk/WiseAI/configuration/objectdetection";
        /// <summary>
        /// AI設定運作功能–(2)
        /// </summary>
        public const string ConfigurationObjectdetectionOptionsUrl = "/opensdk/WiseAI/configuration/objectdetection/options?channel={0}";
        /// <summary>
        /// AI設定運作功能–(2)
        /// </summary>
        public const string ConfigurationImagetransferUrl = "/opensdk/WiseAI/configuration/imagetransfer?channel={0}";
        /// <summary>
        /// AI設定運作功能–(2)
        /// </summary>
        public const string ConfigurationImagetransferPutUrl = "/opensdk/WiseAI/configuration/imagetransfer";
        /// <summary>
        /// AI設定運作功能–(2)
        /// </summary>
        public const string ConfigurationImagetransferOptionsUrl = "/opensdk/WiseAI/configuration/imagetransfer/options?channel={0}";
        /// <summary>
        /// 模型相關 – (17)
        /// </summary>
        public const string GetConfigurationWisedetectorModelUrl = "/opensdk/WiseAI/configuration/wisedetector/model?channel={0}";
        /// <summary>
        /// 模型相關 – (17)
        /// </summary>
        public const string PostConfigurationWisedetectorModelUrl = "/opensdk/WiseAI/configuration/wisedetector/model?channel={0}&objectName={1}";
        /// <summary>
        /// 入侵偵測/一般 – (37)
        /// </summary>
        public const string GetConfigurationIvaareaUrl = "/opensdk/WiseAI/configuration/ivaarea?channel={0}";
        /// <summary>
        /// 入侵偵測/一般 – (37)
        /// </summary>
        public const string PutConfigurationIvaareaUrl = "/opensdk/WiseAI/configuration/ivaarea";
        /// <summary>
        /// 入侵偵測/一般 – (37)
        /// </summary>
        public const string GetConfigurationIvaareaOptionsUrl = "/opensdk/WiseAI/configuration/ivaarea/options?channel={0}";
        /// <summary>
        /// 入侵偵測/一般 – (37)
        /// </summary>
        public const string DeleteConfigurationIvaareaDefinedareaUrl = "/opensdk/WiseAI/configuration/ivaarea/definedarea?channel={0}&index={1}";
        /// <summary>
        /// 入侵偵測/關注區 – (22)
        /// </summary>
        public const string GetConfigurationLinecrossingUrl = "/opensdk/WiseAI/configuration/linecrossing?channel={0}";
        /// <summary>
        /// 入侵偵測/關注區 – (22)
        /// </summary>
        public const string PutConfigurationLinecrossingUrl = "/opensdk/WiseAI/configuration/linecrossing";
        /// <summary>
        /// 入侵偵測/關注區 – (22)
        /// </summary>
        public const string GetConfigurationLinecrossingOptionsUrl = "/opensdk/WiseAI/configuration/linecrossing/options?channel={0}";
        /// <summary>
        /// 入侵偵測/關注區 – (22)
        /// </summary>
        public const string DeleteConfigurationLinecrossingLineUrl = "/opensdk/WiseAI/configuration/linecrossing/line?channel={0}&index={1}";
        /// <summary>
        /// 入侵偵測/排除區 – (34)
        /// </summary>
        public const string GetConfigurationAnalyticsexcludesettingsUrl = "/opensdk/WiseAI/configuration/analyticsexcludesettings?channel={0}";
        /// <summary>
        /// 入侵偵測/排除區 – (34)
        /// </summary>
        public const string PutConfigurationAnalyticsexcludesettingsUrl = "/opensdk/WiseAI/configuration/analyticsexcludesettings";
        /// <summary>
        /// 入侵偵測/排除區 – (34)
        /// </summary>
        public const string GetConfigurationAnalyticsexcludesettingsOptionsUrl = "/opensdk/WiseAI/configuration/analyticsexcludesettings/options?channel={0}";
        /// <summary>
        /// 入侵偵測/排除區 – (34)
        /// </summary>
        public const string DeleteConfigurationAnalyticsexcludesettingsExcludeareasUrl = "/opensdk/WiseAI/configuration/analyticsexcludesettings/excludeareas?channel={0}";
        /// <summary>
        /// 入侵偵測/停止車輛檢測 – (19)
        /// </summary>
        public const string GetConfigurationStoppedvehicledetectionUrl = "/opensdk/WiseAI/configuration/stoppedvehicledetection?channel={0}";
        /// <summary>
        /// 入侵偵測/停止車輛檢測 – (19)
        /// </summary>
        public const string PutConfigurationStoppedvehicledetectionUrl = "/opensdk/WiseAI/configuration/stoppedvehicledetection";
        /// <summary>
        /// 入侵偵測/停止車輛檢測 – (19)
        /// </summary>
        public const string GetConfigurationStoppedvehicledetectionOptionsUrl = "/opensdk/WiseAI/configuration/stoppedvehicledetection/options?channel={0}";
        /// <summary>
        /// 入侵偵測/停止車輛檢測 – (19)
        /// </summary>
        public const string DeleteConfigurationStoppedvehicledetectionAreasUrl = "/opensdk/WiseAI/configuration/stoppedvehicledetection/areas?channel={0}&index={1}";
        /// <summary>
        /// 入侵偵測/交通堵塞檢測 – (35)
        /// </summary>
        public const string GetConfigurationTrafficjamdetectionUrl = "/opensdk/WiseAI/configuration/trafficjamdetection?channel={0}";
        /// <summary>
        /// 入侵偵測/交通堵塞檢測 – (35)
        /// </summary>
        public const string PutConfigurationTrafficjamdetectionUrl = "/opensdk/WiseAI/configuration/trafficjamdetection";
        /// <summary>
        /// 入侵偵測/交通堵塞檢測 – (35)
        /// </summary>
        public const string GetConfigurationTrafficjamdetectionOptionsUrl = "/opensdk/WiseAI/configuration/trafficjamdetection/options?channel={0}";
        /// <summary>
        /// 入侵偵測/交通堵塞檢測 – (35)
        /// </summary>
        public const string DeleteConfigurationTrafficjamdetectionRulesUrl = "/opensdk/WiseAI/configuration/trafficjamdetection/rules?channel={0}&index={1}";
        /// <summary>
        /// 入侵偵測/物件計數 – (37)
        /// </summary>
        public const string GetConfigurationObjectcountingUrl = "/opensdk/WiseAI/configuration/objectcounting?channel={0}";
        /// <summary>
        /// 入侵偵測/物件計數 – (37)
        /// </summary>
        public const string PutConfigurationObjectcountingUrl = "/opensdk/WiseAI/configuration/objectcounting";
        /// <summary>
        /// 入侵偵測/物件計數 – (37)
        /// </summary>
        public const string ConfigurationObjectcountingOptions = "/opensdk/WiseAI/configuration/objectcounting/options?channel={0}";
        /// <summary>
        /// 入侵偵測/物件計數 – (37)
        /// </summary>
        public const string ConfigurationObjectcountingCountingRulesLines = "/opensdk/WiseAI/configuration/objectcounting/countingrules/lines?channel={0}&countingruleindex={1}&index={2}";
        /// <summary>
        /// 入侵偵測/物件計數 – (37)
        /// </summary>
        public const string ConfigurationObjectcountingCountingRulesExcludeareas = "/opensdk/WiseAI/configuration/objectcounting/countingrules/excludeareas?channel={0}&countingruleindex={1}&index={2}";
        /// <summary>
        /// 入侵偵測/物件計數 – (37)
        /// </summary>
        public const string ConfigurationObjectcountingReport = "/opensdk/WiseAI/configuration/objectcounting/report?channel={0}";
        /// <summary>
        /// 入侵偵測/物件計數 – (37)
        /// </summary>
        public const string ConfigurationObjectcountingPutReport = "/opensdk/WiseAI/configuration/objectcounting/report";
        /// <summary>
        /// 驗證模型  – (9)
        /// </summary>
        public const string ConfigurationWisedetectorModelPOSTUrl = "/opensdk/WiseAI/configuration/wisedetector/model?channel={0}&objectName={1}";
        /// <summary>
        /// 驗證模型  – (9)
        /// </summary>
        public const string ConfigurationWisedetectorModelGETUrl = "/opensdk/WiseAI/configuration/wisedetector/model?channel={0}";
    }
}
