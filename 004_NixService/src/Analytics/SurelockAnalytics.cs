/*
 * Reads an analytics CSV export and turns it into a JSON array that is queued as a device job.
 * SendSurelockAnalytics passes the path to ReadAnalyticsFile, which uses the first line as headers
 * and each later line as a row. GetAnalyticsServerPayload builds one dictionary per row through
 * GetField, using GetFields to split lines with a CSV parser. Time columns are rewritten to UTC
 * text before the whole array is serialized. Any failure while reading or serializing is logged
 * and yields an empty payload.
 */
using NixService.Payload;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.IO;
using Microsoft.VisualBasic.FileIO;
using Newtonsoft.Json;
using Utility.Model;

namespace NixService.Analytics
{
    public static class SurelockAnalytics
    {
        public static void SendSurelockAnalytics(string CSVpath, string secretKey)
        {
            string analyticsData = ReadAnalyticsFile(CSVpath);
            string xml = PayloadHelper.AnalyticsXml(Settings.DeviceID, analyticsData, secretKey);
            // A job is queued only when the built XML is non-blank.
            if (!string.IsNullOrWhiteSpace(xml))
                Managers.JobManager.AddJob(new JobInfo() { jobXml = xml, jobStatus = Utility.Enums.JobStatus.NEW, jobType = Utility.Enums.JobType.CLEAR, jobName = Utility.Enums.JobName.SURELOCK_ANALYTICS_DATA }, false);
        }

        private static string ReadAnalyticsFile(string filePath)
        {
            string finalString = "";
            try
            {
                // The path must name an existing file with a .csv extension in any letter case;
                // otherwise the result stays empty.
                if (!string.IsNullOrWhiteSpace(filePath) && File.Exists(filePath) && Path.GetExtension(filePath).Equals(".csv", StringComparison.InvariantCultureIgnoreCase))
                {
                    var linesString = File.ReadAllLines(filePath);
                    // At least two lines are needed, a header line and one data row.
                    if (linesString != null && linesString.Length > 1)
                    {
                        var headers = GetHeaders(linesString.First());
                        var fields = linesString.Skip(1);
                        finalString = GetAnalyticsServerPayload(headers, fields);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerdotNET.Logger.LogException(ex);
            }

            return finalString;
        }

        private static string GetAnalyticsServerPayload(IEnumerable<string> headers, IEnumerable<string> fields)
        {
            string resultString = "";
            try
            {
                // Select is lazy, so GetField runs during serialization. Duplicate headers make
                // ToDictionary throw, which is caught here and gives an empty string. A blank row
                // or one with the wrong field count serializes as a JSON null.
                resultString = JsonConvert.SerializeObject(fields.Select(x => GetField(headers, x)));
            }
            catch (Exception ex)
            {
                LoggerdotNET.Logger.LogException(ex);
            }
            return resultString;
        }

        static Dictionary<string,string> GetField(IEnumerable<string> headers, string fields)
        {
            Dictionary<string, string> dictionary = null;
            if (!string.IsNullOrWhiteSpace(fields))
            {
                var values = GetFields(fields);
                if (values != null && headers != null && values.Count() == headers.Count())
                {
                    // Pairs each header with the value in the same position, so this relies on the
                    // count check above.
                    dictionary = headers.Zip(values, (x, y) => new { x, y }).ToDictionary(item => item.x,
                                            item => item.y);
                    if (dictionary.ContainsKey("time") && !string.IsNullOrWhiteSpace(dictionary["time"]))
                        dictionary["time"] = GetFormattedDateTime(dictionary["time"]);
                    if (dictionary.ContainsKey("endedat") && !string.IsNullOrWhiteSpace(dictionary["endedat"]))
                        dictionary["endedat"] = GetFormattedDateTime(dictionary["endedat"]);
                }
            }               
            return dictionary;
        }

        static IEnumerable<string> GetHeaders(string data)
        {
            IEnumerable<string> headers = null;
            if (!string.IsNullOrWhiteSpace(data) && data.Contains(','))
            {
                // Spaces are removed before the rename, so "Started at" becomes "Startedat", then
                // "Time", then "time". Likewise "Ended At" becomes "endedat".
                headers = GetFields(data).Select(x => x.Replace(" ", "").Replace("Startedat", "Time").ToLower());
            }
            return headers;
        }

        public static IEnumerable<string> GetFields(string line)
        {
            IEnumerable<string> fields = null;
            using (TextReader reader = new StringReader(line))
            {
                using (TextFieldParser parser = new TextFieldParser(reader))
                {
                    parser.TextFieldType = FieldType.Delimited;
                    parser.SetDelimiters(",");
                    // The parser treats quoted fields containing commas as one field.
                    fields = parser.ReadFields();
                }
            }
            return fields;
        }

        static string GetFormattedDateTime(string input)
        {
            string resultDate = "";
            DateTime syncDateTime = DateTime.Now;
            // Expects a 12-hour clock with an AM/PM marker. For example, "05/03/24 02:15:30 PM" is
            // read as local time and written as "2024-03-05 14:15:30" shifted to UTC.
            if (DateTime.TryParseExact(input, "dd/MM/yy hh:mm:ss tt", CultureInfo.InvariantCulture, DateTimeStyles.None, out syncDateTime))
            {
                resultDate = syncDateTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss");
            }
            else
            {
                // Text that doesn't parse is replaced with the current UTC time rather than being
                // dropped.
                resultDate = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
            }
            return resultDate;
        }
    }
}
