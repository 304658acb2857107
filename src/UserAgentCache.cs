using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Blazored.LocalStorage;
using Newtonsoft.Json;
using UAParser;

namespace BRIVATIA.Bend.Admin
{
    public class UserAgentCache
    {
        ConcurrentDictionary<string, ClientInfo> Cache { get; set; } = new ConcurrentDictionary<string, ClientInfo>();

        HashSet<string> AgentsToParse { get; } = new();

        int MaxToParse { get; set; } = 1;

        long AverageParseTime { get; }

        public UserAgentCache(ILocalStorageService localStorage, Parser uaParser, HttpClient httpClient)
        {
            _localStorage = localStorage;
            _uaParser = uaParser;
            HttpClient = httpClient;

            _unknown = uaParser.Parse("");


            var testUaStrings = new string[] {
                "Mozilla/5.0 (Linux; Android 10; Nokia 2.3) AppleWebKit / 537.36(KHTML, like Gecko) Chrome / 86.0.4240.198 Mobile Safari/ 537.36",
                "Mozilla/5.0 (Linux; Android 10; VOG-L29 Build/HUAWEIVOG-L29) AppleWebKit/537.36 (KHTML, like Gecko) Version/4.0 Chrome/86.0.4240.198 Mobile Safari/537.36 SznProhlizec/7.9.1a light",
                "Mozilla/5.0 (Linux; Android 8.1.0; Hammer_Energy_18x9) AppleWebKit / 537.36(KHTML, like Gecko) Chrome / 87.0.4280.66 Mobile Safari/ 537.36",
                "Mozilla/5.0 (Macintosh; Intel Mac OS X 10.11; rv:78.0) Gecko/20100101 Firefox/78.0",
                "Mozilla/5.0 (Linux; Android 9; ASUS_X00TD) AppleWebKit / 537.36(KHTML, like Gecko) Chrome / 87.0.4280.66 Mobile Safari/ 537.36",
                "Mozilla/5.0 (Windows NT 10.0; rv:78.0) Gecko/20100101 Firefox/78.0",
                "Mozilla/5.0 (Linux; Android 8.0.0; ATU-L31) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/85.0.4183.127 Mobile Safari/537.36",
                "Mozilla/5.0 (Macintosh; Intel Mac OS X 10_12_6) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/86.0.4240.183 Safari/537.36",
            };
            //  warm up the parser
            var stopwatch = Stopwatch.StartNew();
            foreach (var ua in testUaStrings)
            {
                uaParser.Parse(ua);
            }
            stopwatch.Stop();
            var averageParseTime = stopwatch.ElapsedMilliseconds / testUaStrings.Length;
            AverageParseTime = averageParseTime + 100;

            DoParse().SafeFireAndForget();
        }

        public ClientInfo ParseAgent(string agent)
        {
            if (Cache.TryGetValue(agent, out var clientInfo))
            {
                return clientInfo;
            }

            lock(AgentsToParse)
            {
                AgentsToParse.Add(agent);
            }

            MaxToParse = AgentsToParse.Count;

            if (MaxToParse == 1)
            {
                OnChange?.Invoke();
            }

            return _unknown;
        }
        
        public TimeSpan GetParseETA()
        {
            return TimeSpan.FromMilliseconds(AverageParseTime * AgentsToParse.Count * 1.95);
        }

        public int GetToParseCount()
        {
            return AgentsToParse.Count;
        }


        public event Action? OnChange;

        async Task DoParse()
        {
            await Task.Yield();
            try
            {
                var hasKey = await _localStorage.ContainKeyAsync("UserAgentCache");
                if (hasKey)
                {
                    try
                    {
                        var zipped64 = await _localStorage.GetItemAsStringAsync("UserAgentCache");
                        var uaString = Unzip(Convert.FromBase64String(zipped64));
                        Cache = JsonConvert.DeserializeObject<ConcurrentDictionary<string, ClientInfo>>(uaString);    
                        Console.WriteLine("Parsed UserAgents loaded = " + Cache!.Count);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }
                }

                if (Cache?.Count is null or 0)
                {

                    try
                    {
                        //  try to load default parsed useragents
                        Console.WriteLine("Downloading default agents");
                        var response = await HttpClient.GetAsync("defaultUserAgents.zip64").ConfigureAwait(false);

                        var zipped64 = await response.Content.ReadAsStringAsync();


                        var uaString = Unzip(Convert.FromBase64String(zipped64));
                        Cache = JsonConvert.DeserializeObject<ConcurrentDictionary<string, ClientInfo>>(uaString);
                        await _localStorage.SetItemAsStringAsync("UserAgentCache", Convert.ToBase64String(Zip(JsonConvert.SerializeObject(Cache))));
                        Console.WriteLine("Loaded default parsed userAgents, count = " + Cache!.Count);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }
                }

                while (true)
                {
                    while(AgentsToParse.Any() == false)
                    {
                        await Task.Delay(3000);
                    }
                    
                    while(AgentsToParse.Any())
                    {
                        string agent;
                        lock (AgentsToParse)
                        {
                            agent = AgentsToParse.First();
                        }
                        
                        if(Cache!.ContainsKey(agent) == false)
                        {
                            var clientInfo = _uaParser.Parse(agent);
                            Cache.AddOrUpdate(agent, clientInfo, (key, currentVal) => clientInfo);
                        }
                        lock (AgentsToParse)
                        {
                            AgentsToParse.Remove(agent);
                        }
                        await Task.Delay(100);
                        if(AgentsToParse.Count % 100 == 0)
                        {
                            try
                            {
                                await _localStorage.SetItemAsStringAsync("UserAgentCache", Convert.ToBase64String(Zip(JsonConvert.SerializeObject(Cache))));
                            }
                            catch (Exception e)
                            {
                                Console.WriteLine(e);
                            }
                            Console.WriteLine("UserAgents left to parse = " + AgentsToParse.Count);
                        }
                        if(AgentsToParse.Count % 10 == 0)
                        {
                            OnChange?.Invoke();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        public static byte[] Zip(string textToZip)
        {
            using (var compressedStream = new MemoryStream())
            {
                using (var zipArchive = new ZipArchive(compressedStream, ZipArchiveMode.Create, true))
                using (var writer = new StreamWriter(zipArchive.CreateEntry("zipped.txt").Open()))
                {
                    writer.Write(textToZip);
                }

                return compressedStream.ToArray();
            }
        }

        public static string? Unzip(byte[] zippedBuffer)
        {
            using (var zippedStream = new MemoryStream(zippedBuffer))
            using (var archive = new ZipArchive(zippedStream))
            {
                var entry = archive.Entries.FirstOrDefault();

                if (entry != null)
                {
                    using (var unzippedEntryStream = entry.Open())
                    using (var ms = new MemoryStream())
                    {
                        unzippedEntryStream.CopyTo(ms);
                        var unzippedArray = ms.ToArray();
                        return System.Text.Encoding.Default.GetString(unzippedArray);
                    }
                }

                return null;
            }
        }

        ILocalStorageService _localStorage;
        Parser _uaParser;
        public HttpClient HttpClient { get; }
        ClientInfo _unknown;
    }
}
