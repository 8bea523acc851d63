/*
 * Plain data classes with auto-properties and no logic, nested to give the shapes of request and
 * reply bodies. They cover rules built from lines of coordinates, option sets given as min/max
 * pairs and integer lists, capability and search descriptions, and reply wrappers with a response
 * string and an optional error. Unset reference members stay null, and value members take their
 * defaults, such as 0, false and DateTime.MinValue.
 */
using System;
using System.Collections.Generic;

namespace WiseDetector.DataModel
{
    /// <summary>
    /// Lines holds two coordinate lists. Nothing here checks their counts, or the distance, speed
    /// and time values, against DetectionRulesOptions.
    /// </summary>
    public class DetectionRules
    {
        public int index { get; set; }
        public string name { get; set; }
        public Lines lines { get; set; }
        public int distance { get; set; }
        public int speed { get; set; }
        public int time { get; set; }
    }

    public class Lines
    {
        public List<Coordinates> startLine { get; set; }
        public List<Coordinates> endLine { get; set; }
    }

    public class GetConfigurationTrafficjamdetectionOptionsModel
    {
        public List<TrafficJamDetectionOptions> trafficJamDetectionOptions { get; set; }
    }

    /// <summary>
    /// Here distanceSpeedUnit is a list of strings, unlike TrafficjamdetectionModel, where it is a
    /// DistanceSpeedUnit object.
    /// </summary>
    public class TrafficJamDetectionOptions
    {
        public int channel { get; set; }
        public List<string> distanceSpeedUnit { get; set; }
        public List<DetectionRulesOptions> detectionRules { get; set; }
    }

    /// <summary>
    /// Time is capitalized, so its name differs in case from time in DetectionRules.
    /// </summary>
    public class DetectionRulesOptions
    {
        public MinMax index { set; get; }
        public LinesOptions lines { set; get; }      
        public Kph kph { set; get; }
        public Mph mph { set; get; }       
        public List<int> Time { set; get; }
    }
    public class LinesOptions
    {
        public MinMax lineCoordinates { set; get; }
    }
    /// <summary>
    /// Kph and Mph have the same members but are separate types, so values cannot be assigned
    /// between them without copying.
    /// </summary>
    public class Kph
    {
        public List<int> distance { set; get; }
        public List<int> speed { set; get; }
    }
    public class Mph
    {
        public List<int> distance { set; get; }
        public List<int> speed { set; get; }
    }



    /// <summary>
    /// maxChannels here and channel in ServiceCapability are strings, while most other models carry
    /// channel as an int.
    /// </summary>
    public class GetListServicesSupportedModel
    {
        public string appName { get; set; }
        public string appVersion { get; set; }
        public string cgiVersion { get; set; }
        public string aiVersion { get; set; }
        public string manufacturer { get; set; }
        public string maxChannels { get; set; }
        public List<ServiceCapability> serviceCapabilities { get; set; }

    }
    public class ServiceCapability
    {
        public string channel { get; set; }
        public List<string> supportedServices { get; set; }
        public List<ServiceDetails> serviceDetails { get; set; }
    }
    public class ServiceDetails
    {
        public string name { get; set; }
        public string id { get; set; }
        public string baseUrl { get; set; }
        public List<Url> urls { get; set; }
    }

    public class Url
    {
        public string path { get; set; }
        public List<string> methods { get; set; }
    }

    /// <summary>
    /// Here duration is a single int, while ObjectDetectionOptions gives it as a Duration with
    /// bounds and a list.
    /// </summary>
    public class ObjectDetection
    {
        public int channel { get; set; }
        public bool enable { get; set; }
        public int duration { get; set; }
        public List<string> objectTypes { get; set; }
    }

    public class PostConfigurationWisedetectorModel
    {
        public string modelID { get; set; }
    }
    /// <summary>
    /// These three reply models have only a response member, while the three after them also carry
    /// an Error.
    /// </summary>
    public class PutConfigurationAnalyticsexcludesettingsModel
    {
        public string response { get; set; }
    }
    public class PutConfigurationIvaareaModel
    {
        public string response { get; set; }
    }

    public class PutConfigurationLinecrossingModel
    {
        public string response { get; set; }
    }

    public class PutConfigurationObjectcountingModel
    {
        public string response { get; set; }
        public Error error { get; set; }
    }

    public class PutConfigurationStoppedvehicledetectionModel
    {
        public string response { get; set; }
        public Error error { get; set; }
    }

    public class PutConfigurationTrafficjamdetectionModel
    {
        public string response { get; set; }
        public Error error { get; set; }
    }
    /// <summary>
    /// The full traffic jam setting. distanceSpeedUnit reuses the Kph and Mph list types, and
    /// detectionRules reuses DetectionRules with its Lines and Coordinates.
    /// </summary>
    public class TrafficjamdetectionModel
    {
        public int channel { get; set; }
        public bool enable { get; set; }
        public DistanceSpeedUnit distanceSpeedUnit { get; set; }
        public List<DetectionRules> detectionRules { get; set; }
    }

    public class ResponseConfigurationImagetransferOptionsModel
    {
        public List<ImageTransferOptions> imageTransferOptions { get; set; }
    }

    public class ImageTransferOptions
    {
        public int channel { get; set; }
        public List<string> objectTypes { get; set; }
    }

    public class ResponseConfigurationImagetransferPutModel
    {
        public string response { get; set; }
    }

    public class ConfigurationImagetransferPutModel
    {
        public int channel { get; set; }
        public bool enable { get; set; }
        public List<string> objectTypes { get; set; }
        public int imageQuality { get; set; }
    }

    public class ResponseConfigurationObjectdetectionOptionsModel
    {
        public List<ObjectDetectionOptions> objectDetectionOptions { get; set; }
    }

    public class ObjectDetectionOptions
    {
        public int channel { get; set; }
        public Duration duration { get; set; }
        public List<string> objectTypes { get; set; }
    }

    /// <summary>
    /// Carries both a min/max pair and a list of integers, and nothing here ties one to the other.
    /// </summary>
    public class Duration
    {
        public int min { get; set; }
        public int max { get; set; }
        public List<int> intList { get; set; }
    }

    public class ResponseErrorModel
    {
        public string response { get; set; }
        public Error error { get; set; }
    }

    /// <summary>
    /// code is a string here but an int in ErrorDetail, so the two error shapes are not
    /// interchangeable.
    /// </summary>
    public class Error
    {
        public string code { get; set; }
        public string details { get; set; }
        public string reason { get; set; }
    }

    public class SearchCapabilityModel
    {
        public bool systemlog { get; set; }
        public List<string> systemlogTypes { get; set; }
        public bool utcTimeSearch { get; set; }
        public bool localTimeSearch { get; set; }
        public List<SearchCapability> capabilities { get; set; }
    }

    public class SearchCapability
    {
        public int channel { get; set; }
        public bool eventlog { get; set; }
        public List<string> eventlogTypes { get; set; }
    }

    /// <summary>
    /// channel and type are lists, so one search names several channels and log types. The dates
    /// are DateTime.MinValue when unset.
    /// </summary>
    public class SearchEventLog
    {
        public List<int> channel { get; set; }

        public List<string> type { get; set; }

        public DateTime fromDate { get; set; }

        public DateTime toDate { get; set; }
    }

    /// <summary>
    /// One log entry, whose date stays a string rather than a DateTime.
    /// </summary>
    public class logs
    {
        public string date { get; set; }
        public string type { get; set; }
        public string description { get; set; }
    }

    public class EventLogResponse
    {
        public List<SearchEventLog> eventLogDatas { get; set; }
        public int channel { get; set; }
        public List<logs> logs { get; set; }
    }

    public class ErrorDetail
    {
        public int code { get; set; }
        public string details { get; set; }
        public string reason { get; set; }
    }

    public class SearchResponseCode400
    {
        public string response { get; set; }
        public ErrorDetail error { get; set; }
    }
    
    public class SystemLogReq
    {
        public List<string> type { get; set; }

        public DateTime fromDate { get; set; }

        public DateTime toDate { get; set; }
    }

    /// <summary>
    /// A request with a channel list, a single index and a date range. ObjectCountingCheckReq swaps
    /// the range for includeAIData.
    /// </summary>
    public class ObjectCounting
    {
        public List<int> channel { get; set; }

        public int index { get; set; }

        public DateTime fromDate { get; set; }

        public DateTime toDate { get; set; }
    }

    public class SearchStatusResponse
    {
        public string status { get; set; }

        public string errorDescription { get; set; }
    }

    public class ObjectCountingCheckReq
    {
        public List<int> channel { get; set; }

        public int index { get; set; }

        public bool includeAIData { get; set; }
    }

    public class ObjectCountingCheckRes
    {
        public List<ObjectCountingLive> objectCountingLive { get; set; }
    }

    public class ObjectCountingLive
    {
        public int channel { get; set; }
    }

    /// <summary>
    /// Counts for one rule, split by direction: each DirectionBasedResult pairs a direction string
    /// with its count.
    /// </summary>
    public class CountingRules
    {
        public int index { get; set; }

        public List<DirectionBasedResult> directionBasedResult { get; set; }
    }

    public class DirectionBasedResult
    {
        public string direction { get; set; }

        public int count { get; set; }
    }


    public class ObjectcountingCountingrulesLinesRequest
    {
        public int channel { get; set; }

        public int countingruleindex { get; set; }

        public List<int> index { get; set; }

    }
   
    /// <summary>
    /// The CountingRules property is a list of CountingRule, not of the CountingRules class above,
    /// which has different members.
    /// </summary>
    public class ObjectcountingReport
    {
        public int channel { get; set; }

        public List<CountingRule> CountingRules { get; set; }

        public ReportSchedule reportingSchedule { get; set; }
    }

    public class CountingRule
    {
        public int index { get; set; }

        public bool reportEnable { get; set; }

        public string reportFileName { get; set; }

        public string reportFileType { get; set; }
    }

    /// <summary>
    /// The schedule keeps its type and weekday as strings and hour and minute as integers, and no
    /// range is checked.
    /// </summary>
    public class ReportSchedule
    {
        public string scheduleType { get; set; }

        public string weekDay { get; set; }

        public int hour { get; set; }

        public int minute { get; set; }
    }
    public class Coordinates
    {
        public int x { get; set; }
        public int y { get; set; }
    }
    /// <summary>
    /// Shared by the index and line-coordinate options, and both bounds default to 0.
    /// </summary>
    public class MinMax
    {
        public int min { get; set; }
        public int max { get; set; }
    }
    /// <summary>
    /// Holds both unit variants at once, and nothing here requires that only one be set.
    /// </summary>
    public class DistanceSpeedUnit
    {
        public Kph kph { get; set; }
        public Mph mph { get; set; }
    }
}
