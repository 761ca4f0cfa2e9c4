/*
 * Wraps one network device, reached by its IP address, behind blocking calls that each send one
 * request and parse the reply. JSON, form and file requests go through the shared _velrilinRequest
 * object, and SOAP calls for system information, cards and VSD go to endpoint URLs built from the
 * same address. The constructors first try the plain request type and switch to VelrilinRequestV2
 * when its Init fails; SetupEndpoints and Login then branch on that runtime type. The SOAP methods
 * read Context and SoapCertificate, so SetContext and UseAuthenticationCertificate have to run
 * before them. A successful Login starts a one-shot timer that pings the device every 10 seconds.
 * The timer raises ConnectionLost and ConnectionEstablished when the state changes, and it logs in
 * again with the stored credentials after an outage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Serialization;
using Newtonsoft.Json;
using TiAssist.Core.Model;
using TiAssist.Core.Schema.CardService;
using TiAssist.Core.Schema.SystemInformationService;
using TiAssist.Core.Schema.VSDService;
using TiAssist.Core.Utils;
using ContextType = TiAssist.Core.Schema.SystemInformationService.ContextType;
using GetCardsResponse = TiAssist.Core.Schema.SystemInformationService.GetCardsResponse;
using Logger = TiAssist.Core.Utils.Logger;

namespace TiAssist.Core.Connector
{
    /// <summary>
    /// Holds the per-device state: transport, credentials, context, certificate and timer.
    /// checkConnection runs on a timer thread and can replace _velrilinRequest and call Login,
    /// while callers on other threads use the same fields.
    /// </summary>
    public class VelrilinBox
    {
        /// <summary>
        /// Attempt count shared by the FW_VERSION loop in GetInfoServiceDetails and the Retry.Do
        /// call in SyncClock.
        /// </summary>
        public const int MAX_RETRIES = 3;

        /// <summary>
        /// Transport for every JSON, form, file and GET call. Its runtime type, VelrilinRequest or
        /// VelrilinRequestV2, records which protocol the device answered. It is replaced in the
        /// constructors, ReInit and checkConnection.
        /// </summary>
        private VelrilinRequest _velrilinRequest;
        /// <summary>
        /// Stays empty when the single-argument constructor is used.
        /// </summary>
        public string MacAddress { get; internal set; }
        /// <summary>
        /// Every request is sent to this address. SetupEndpoints copies it into the three SOAP
        /// endpoint strings, so after a change those strings keep the old address until
        /// SetupEndpoints runs again.
        /// </summary>
        public string IpAddress { get; internal set; }
        /// <summary>
        /// Written only by SetupEndpoints, as are the VSD and card endpoints below. A
        /// VelrilinRequestV2 transport selects a different path here.
        /// </summary>
        public string SystemInformationServiceEndpoint { get; private set; }
        public string VSDServiceEndpoint { get; private set; }
        public string CardServiceEndpoint { get; private set; }
        /// <summary>
        /// Username and Password are filled in by a successful Login. checkConnection reuses them
        /// to log in again after an outage.
        /// </summary>
        public string Username { get; set; }
        public string Password { get; set; }
        public string ContactId { get; set; }
        /// <summary>
        /// Set by each Login attempt and cleared by CheckPassChg. It reflects the last attempt, not
        /// a live check of the session.
        /// </summary>
        public bool IsLoggedin { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// Holds 1 while the first request type answers Init, and 2 after any fallback to
        /// VelrilinRequestV2.
        /// </summary>
        public int MainVersion { get; set; } = 1;
        /// <summary>
        /// True only when logged in and both stored credentials equal the same resource values that
        /// the parameterless Login sends. A null or empty Username or Password gives false before
        /// any comparison is made.
        /// </summary>
        public bool IsLoggedinWithDefaultCredentials
        {
            get
            {
                return IsLoggedin && !string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password) && Username.Equals(ResourceUtil.GetExp(() => TiAssistCore.DefaultUserName)) && Password.Equals(ResourceUtil.GetExp(() => TiAssistCore.InitialPassword));
            }
        }
        /// <summary>
        /// Mandant, client system and workplace identifiers for the SOAP calls. GetSIMCards and the
        /// PIN methods read it without a null check, so SetContext has to run first.
        /// </summary>
        public ContextModel Context { get; set; }

        #region Constructor

        /// <summary>
        /// The protocol probe runs here, before any endpoint is set, so the type of
        /// _velrilinRequest is settled before SetupEndpoints reads it.
        /// </summary>
        public VelrilinBox(string mac, string ip)
        {
            MacAddress = mac;
            IpAddress = ip;
            _velrilinRequest = new VelrilinRequest();
            MainVersion = 1;
            // Init returning false means this device does not answer the first protocol, so the V2
            // request type is used instead and MainVersion becomes 2. The V2 Init result is not
            // checked. SetupEndpoints must run after this choice, because it picks the SOAP paths
            // from the runtime type of _velrilinRequest.
            if (!_velrilinRequest.Init(ip))
            {
                _velrilinRequest = new VelrilinRequestV2();
                _velrilinRequest.Init(ip);
                MainVersion = 2;
                
            }
            SetupEndpoints();
        }

        /// <summary>
        /// Uses the same probe and fallback as the two-argument constructor, with MacAddress left
        /// empty.
        /// </summary>
        public VelrilinBox(string ip)
        {
            MacAddress = string.Empty;
            IpAddress = ip;
            _velrilinRequest = new VelrilinRequest();
            MainVersion = 1;
			  if (!_velrilinRequest.Init(ip))
            {
                _velrilinRequest = new VelrilinRequestV2();
                _velrilinRequest.Init(ip);
                MainVersion = 2;
            }

			SetupEndpoints();
        }

        /// <summary>
        /// Posts a PasswordExpireInput built from days and parses the reply as an OKModel. Any
        /// transport or parse failure propagates to the caller.
        /// </summary>
        public OKModel SetPasswordExpireDays(int days)
        {
            var response = _velrilinRequest.PostJsonBody<PasswordExpireInput>(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.SavePasswordExpireDateSuffix), new PasswordExpireInput(days));
            return JsonConvert.DeserializeObject<OKModel>(new StreamReader(response.GetResponseStream()).ReadToEnd());
        }

        /// <summary>
        /// Passes 60000 as the timeout argument, which is longer than the value most calls here
        /// pass or leave at its default.
        /// </summary>
        public OKModel SetVPNState(VPNModel model)
        {
            var response = _velrilinRequest.PostJsonBody<VPNModel>(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.SetVPNModel), model,60000);
            return JsonConvert.DeserializeObject<OKModel>(new StreamReader(response.GetResponseStream()).ReadToEnd());
        }

        /// <summary>
        /// Posts logConfig to the protocol service path. The catch rethrows, so every failure still
        /// reaches the caller.
        /// </summary>
        public LogLevelResponseModel SetLogLevel(LogLevelModel logConfig)
        {
            try
            {
                var response = _velrilinRequest.PostJsonBody<LogLevelModel>(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.ApiProtocolService), logConfig);
                return JsonConvert.DeserializeObject<LogLevelResponseModel>(new StreamReader(response.GetResponseStream()).ReadToEnd());
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Returns true when the device lists at least one intranet route. For example, a body of
        /// [] compares equal to "[]" and gives false, while [{...}] gives true.
        /// </summary>
        public bool CheckIfIntranetSettingsExist()
        {
            try
            {
                // Passes 3000 as the timeout argument, the shortest used in this class.
                var response = _velrilinRequest.Post(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.IntranetRoutes),3000);
                // Deserializing to object yields a JSON token, and an empty array prints as "[]".
                // A non-empty array prints differently, so it compares unequal. A body of null
                // yields a null token, so ToString throws, and the catch rethrows that exception.
                var objText = JsonConvert.DeserializeObject<object>(new StreamReader(response.GetResponseStream()).ReadToEnd()).ToString();
                Logger.Info("These are the routes we get :" + objText);
                return (objText != "[]");
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// True as soon as any card terminal HOSTNAME fails the name rule. False when all names
        /// pass, and also false when anything throws while the list is fetched or checked.
        /// </summary>
        public bool AreKTNamesInvalid()
        {
            try
            {
                var allTerminals = GetCardTerminals().rows;
                foreach (var terminal in allTerminals)
                {
                    // A trailing hyphen returns early here. The lookbehind in the pattern below
                    // would reject it as well.
                    if (terminal.HOSTNAME.EndsWith("-"))
                    {
                        return true;
                    }
                    // Allows 1 to 32 characters from ASCII letters, digits, the listed umlauts,
                    // dot, hyphen, underscore and whitespace, and the name must not end in dot,
                    // hyphen, underscore or whitespace. For example, "KT 01" matches, while "KT_"
                    // fails at its last character and a 33-character name fails the length.
                    var regex = new Regex(@"^[a-zA-Z0-9äÄöÖüÜ\.\-_\s]{1,32}(?<!\.|-|_|\s)$");
                    var match = regex.Match(terminal.HOSTNAME);
                    if (! match.Success)
                    {
                        Logger.Info("Invalid KT name :" + terminal.HOSTNAME);
                        return true;
                    }

                }
                return false;
            }
            catch (Exception ex)
            {
                // A null result from GetCardTerminals, or a model whose rows are null, throws in
                // the loop above. Those cases end here and report the names as valid.
                Logger.Error(ex);
                Logger.Error("Regex parsing error");
                return false;
            }
        }

        /// <summary>
        /// Fetches LAN and WAN settings with a 20000 timeout argument. Errors are rethrown.
        /// </summary>
        public LanWanSettings GetLanWanSettings()
        {
            try
            {
                var response = _velrilinRequest.Post(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.GetLanWanSettingsSuffix),20000);
                return JsonConvert.DeserializeObject<LanWanSettings>(new StreamReader(response.GetResponseStream()).ReadToEnd());
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// newTimeOut defaults to 0 and is passed to PostJsonBody unchanged. Failures are logged
        /// with their message and rethrown with a bare throw, which keeps the original stack.
        /// </summary>
        public StoreMessageResponseModel SaveLanWanSettings(LanWanSettings settings, int newTimeOut = 0)
        {
            try
            {
				var response = _velrilinRequest.PostJsonBody<LanWanSettings>(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.SaveLanWanSettingsSuffix), settings, newTimeOut);
				return JsonConvert.DeserializeObject<StoreMessageResponseModel>(new StreamReader(response.GetResponseStream()).ReadToEnd());
            }
            catch (Exception ex)
            {
                Logger.Error("Error in SaveLanWanSettings");
                Logger.Error(ex.Message,ex);
                throw;
            }
        }

        /// <summary>
        /// Passes 90000 as the timeout argument, the longest of the plain settings calls.
        /// </summary>
        public OKModel UpdateInfrastructureSettings()
        {
            var response = _velrilinRequest.Post(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.UpdateInfrastructureSuffix),90000);
            return JsonConvert.DeserializeObject<OKModel>(new StreamReader(response.GetResponseStream()).ReadToEnd());
        }

        public void SetupEndpoints()
        {
            // This is an exact type comparison, so a subclass of VelrilinRequestV2 would get the
            // version 1 paths. Only the system information and card service paths differ by
            // version; the VSD path is the same for both.
            if (_velrilinRequest.GetType() == typeof(VelrilinRequestV2))
            {
                SystemInformationServiceEndpoint = $"{ResourceUtil.GetExp(() => TiAssistCore.SOAPprotocol)}://{IpAddress}:{ResourceUtil.GetExp(() => TiAssistCore.SOAPport)}/{ResourceUtil.GetExp(() => TiAssistCore.SystemInformationServiceEndpointV2)}";
            }
            else
            {
                SystemInformationServiceEndpoint = $"{ResourceUtil.GetExp(() => TiAssistCore.SOAPprotocol)}://{IpAddress}:{ResourceUtil.GetExp(() => TiAssistCore.SOAPport)}/{ResourceUtil.GetExp(() => TiAssistCore.SystemInformationServiceEndpoint)}";
            }
            VSDServiceEndpoint = $"{ResourceUtil.GetExp(() => TiAssistCore.SOAPprotocol)}://{IpAddress}:{ResourceUtil.GetExp(() => TiAssistCore.SOAPport)}/{ResourceUtil.GetExp(() => TiAssistCore.VSDServiceEndpoint)}";
            if (_velrilinRequest.GetType() == typeof(VelrilinRequestV2))
            {
                CardServiceEndpoint = $"{ResourceUtil.GetExp(() => TiAssistCore.SOAPprotocol)}://{IpAddress}:{ResourceUtil.GetExp(() => TiAssistCore.SOAPport)}/{ResourceUtil.GetExp(() => TiAssistCore.CardServiceEndpointV2)}";
            }
            else
            {
                CardServiceEndpoint = $"{ResourceUtil.GetExp(() => TiAssistCore.SOAPprotocol)}://{IpAddress}:{ResourceUtil.GetExp(() => TiAssistCore.SOAPport)}/{ResourceUtil.GetExp(() => TiAssistCore.CardServiceEndpoint)}";
            }
        }

        /// <summary>
        /// The generic type of PostJsonBody is inferred from input here, and 60000 is passed as the
        /// timeout argument.
        /// </summary>
        public OKModel SaveClientSystemConnection(SaveClientSystemConnectionInput input)
        {
            var response = _velrilinRequest.PostJsonBody(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.SaveClientSystemConnections), input,60000);
            return JsonConvert.DeserializeObject<OKModel>(new StreamReader(response.GetResponseStream()).ReadToEnd());
        }

        /// <summary>
        /// Downloads the certificate bundle for the default client system and builds
        /// SoapCertificate from its bytes and password. Every SOAP method adds SoapCertificate to
        /// its client, so this has to run before them.
        /// </summary>
        public void UseAuthenticationCertificate()
        {
            var certData = GenerateAndDownloadClientCertificate(InfoModel.DEFAULT_CLIENTSYSTEM.ID);
            SoapCertificate = new X509Certificate2(certData.Certificate, certData.Password);
        }

        /// <summary>
        /// Downloads clientsystem.zip, unpacks it in memory and picks out two entries. The entry
        /// named password.txt becomes the password, decoded as UTF-8, and any entry whose name
        /// starts with clientsystem becomes the certificate bytes. For "CS1", entries
        /// "password.txt", "CS1.p12" and "readme" fill Password and Certificate, and readme is
        /// skipped. When several entries match, the last one wins, and a missing entry leaves its
        /// field at the default.
        /// </summary>
        public ClientCertificate GenerateAndDownloadClientCertificate(string clientsystem)
        {
            // Accepts any media type and passes 120000 as the timeout argument, because generating
            // the bundle can take time on the device side.
            var response = _velrilinRequest.Get(IpAddress, $"{ResourceUtil.GetExp(() => TiAssistCore.SoapCertificateDownloadSuffix)}/{clientsystem}.zip", "*/*", 120000, false);
            IList<CompressionUtil.FileEntry> certZip = CompressionUtil.Unzip(response.GetResponseStream());
            var clientCertificate = new ClientCertificate();
            foreach (var file in certZip)
            {
                if (file.Name.Equals("password.txt"))
                {
                    clientCertificate.Password = Encoding.UTF8.GetString(file.Data);
                }
                else if (file.Name.StartsWith(clientsystem))
                {
                    clientCertificate.Certificate = file.Data;
                }
            }
            return clientCertificate;
        }

        /// <summary>
        /// Sends the same request as GenerateAndDownloadClientCertificate, but returns the raw zip
        /// stream unread. The caller owns that stream and must dispose it.
        /// </summary>
        public Stream GenerateAndDownloadClientZip(string clientsystem)
        {
            var response = _velrilinRequest.Get(IpAddress, $"{ResourceUtil.GetExp(() => TiAssistCore.SoapCertificateDownloadSuffix)}/{clientsystem}.zip", "*/*", 120000, false);
            return response.GetResponseStream();
        }
        /// <summary>
        /// token is placed in the query string exactly as passed. The response stream is returned
        /// to the caller, who must dispose it.
        /// </summary>
        public Stream GenerateAndDownloadP7E(string token)
        {
            var response = _velrilinRequest.Get(IpAddress, $"{ResourceUtil.GetExp(() => TiAssistCore.DownloadCFGSuffix)}?token={token}", "*/*", 120000, false);
            return response.GetResponseStream();
        }


        /// <summary>
        /// Reads the card list as JSON over the device web API, separately from the SOAP
        /// GetSIMCards. The Model-qualified type is needed because the GetCardsResponse alias above
        /// points at the SOAP schema type. The raw body is logged before it is parsed.
        /// </summary>
        public Model.GetCardsResponse GetCards()
        {
            var createdResponse = _velrilinRequest.Post(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.GetCardsUriSuffix));
            var textContext = new StreamReader(createdResponse.GetResponseStream()).ReadToEnd();
            Logger.Info(textContext);

            return JsonConvert.DeserializeObject<Model.GetCardsResponse>(textContext);
        }

        /// <summary>
        /// Posts with no body and parses the reply as a list of client certificate entries.
        /// Failures propagate.
        /// </summary>
        public List<ClientCertificateResult> GetClientCertificates()
        {
            var createdResponse = _velrilinRequest.Post(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.GetClientCertificatesSuffix));
            return JsonConvert.DeserializeObject<List<ClientCertificateResult>>(new StreamReader(createdResponse.GetResponseStream()).ReadToEnd());
        }

        /// <summary>
        /// Posts with no body and parses the reply into a list of SNKActiveModel entries.
        /// </summary>
        public List<SNKActiveModel> GetSNKActiveModels()
        {
            var createdResponse = _velrilinRequest.Post(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.GetSNKActiveModels));
            return JsonConvert.DeserializeObject<List<SNKActiveModel>>(new StreamReader(createdResponse.GetResponseStream()).ReadToEnd());
        }




        /// <summary>
        /// Reads the VPN settings that SetVPNState writes. Failures are logged and rethrown.
        /// </summary>
        public VPNModel GetVPNModel()
        {
            try
            {
                var createdResponse = _velrilinRequest.Post(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.GetVPNModel));
                return JsonConvert.DeserializeObject<VPNModel>(new StreamReader(createdResponse.GetResponseStream()).ReadToEnd());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                throw e;
            }
        }

        /// <summary>
        /// Extracts the text between the first &lt;FWVersion&gt; and &lt;/FWVersion&gt; tags of the
        /// SDS document. For example, "&lt;x&gt;&lt;FWVersion&gt;4.2&lt;/FWVersion&gt;&lt;/x&gt;"
        /// gives "4.2".
        /// </summary>
        public string GetConnectorInformationModelFW()
        {
            try
            {
                // This calls the static VelrilinRequest.Get, not the instance request. The same
                // call is made whichever protocol version was detected.
                var createdResponse = VelrilinRequest.Get(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.SdsConnector), -1);
                var stringResponse = new StreamReader(createdResponse.GetResponseStream()).ReadToEnd();
                // When the opening tag is missing, IndexOf returns -1 and from becomes the tag
                // length. A missing closing tag gives to = -1, so Substring throws, and the catch
                // logs and rethrows that exception.
                int from = stringResponse.IndexOf("<FWVersion>") + "<FWVersion>".Length;
                int to = stringResponse.IndexOf("</FWVersion>");
                return stringResponse.Substring(from, to - from);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                throw e;
            }
        }

        public void SetRoutingPathForVPN()
        {
            try
            {
                IPAddress parsedAddress;
                // Only a parsed IPAddress value goes into the command arguments below. Any other
                // IpAddress string returns before a process is started.
                if (!IPAddress.TryParse(IpAddress, out parsedAddress))
                {
                    Logger.Error("Invalid IP address for route");
                    return;
                }
                // Runs hidden through cmd.exe with the runas verb. The first command chains the
                // delete and the add with &&, so the add runs only if the delete succeeded.
                Process script = new Process();
                script.StartInfo = new ProcessStartInfo
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    FileName = "cmd.exe",
                    Arguments = $"/c route delete 188.144.0.0 && route add 188.144.0.0 mask 255.254.0.0 {parsedAddress} -p",
                    Verb = "runas"
                };
                // Start returns without waiting for the command, so the log lines below only
                // record that the commands were launched, not that they succeeded.
                script.Start();
                Logger.Info("Delete successful");
                // The same Process object is reused with a new StartInfo, and this time the
                // command is a plain add with no delete.
                script.StartInfo = new ProcessStartInfo
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    FileName = "cmd.exe",
                    Arguments = $"/c route add 188.144.0.0 mask 255.254.0.0 {parsedAddress} -p",
                    Verb = "runas"
                };
                script.Start();
                // Disposing the Process object releases its handle; it does not stop the started
                // command.
                script.Dispose();
                Logger.Info("Added Route succsessful");
            }
            catch (Exception e)
            {
                Logger.Error("CMD FAILED");
                throw e;
            }
        }

        /// <summary>
        /// Posts to the update data path with a 30000 timeout argument and returns the available
        /// connector updates. Failures are logged and rethrown.
        /// </summary>
        public List<UpdateResponse> GetUpdateInfo()
        {
            try
            {
                var createdResponse = _velrilinRequest.Post(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.GetUpdateDataSuffix),30000);
                var text = new StreamReader(createdResponse.GetResponseStream()).ReadToEnd();
                // A body that starts with [] returns a new empty list without parsing. Any other
                // body is parsed as a JSON list.
                return  text.StartsWith("[]") ?  new List<UpdateResponse>() : JsonConvert.DeserializeObject<List<UpdateResponse>>(text);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                throw e;
            }
        }

        /// <summary>
        /// Posts to the same path as GetCardTerminalUpdateInfo, but parses the reply as a
        /// CardTerminalUpdateResponse and does not log it.
        /// </summary>
        public CardTerminalUpdateResponse GetCardUpdateInfo()
        {
            var createdResponse = _velrilinRequest.Post(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.PostUpdateCardTerminals));
            return JsonConvert.DeserializeObject<CardTerminalUpdateResponse>(new StreamReader(createdResponse.GetResponseStream()).ReadToEnd());
        }

        /// <summary>
        /// Only builds an UpdateInfoContext from the three values. Nothing is sent to the device.
        /// </summary>
        public UpdateInfoContext SetUpdateInfo(string fwVersion, string vID, string shortName)
        {
            return new UpdateInfoContext
            {
                FW_VERSION = fwVersion,
                SHORTNAME = shortName,
                VENDOR_ID = vID
            };
        }

     
        /// <summary>
        /// Reads the cards over SOAP from the system information endpoint, mandant-wide and with an
        /// empty UserId. It returns null after any failure, including a null Context, once e.Handle
        /// has processed the exception.
        /// </summary>
        public GetCardsResponse GetSIMCards()
        {
            try
            {
                // The using block disposes the SOAP client after the call, including when GetCards
                // throws.
                using (var eventService = new EventService(SystemInformationServiceEndpoint))
                {
                    var parameters = new GetCards()
                    {
                        Context = new ContextType
                        {
                            MandantId = Context.MandantId,
                            ClientSystemId = Context.ClientSystemId,
                            WorkplaceId = Context.WorkplaceId,
                            UserId = ""
                        },
                        mandantwide = true
                    };
                    eventService.ClientCertificates.Add(SoapCertificate);
                    return eventService.GetCards(parameters);
                }
            }
            catch (Exception e)
            {
                e.Handle("GetSIMCards");
                return null;
            }
        }

        /// <summary>
        /// Stopping the checker, where one runs, is the only cleanup done here.
        /// </summary>
        public void Dispose()
        {
            StopConnectivityChecker();
        }

        /// <summary>
        /// Builds a ContextModel from the three identifiers without touching the Context property.
        /// </summary>
        public ContextModel CreateContextModle(string mandantId, string clientsystemId, string workstationId)
        {
            return new ContextModel
            {
                MandantId = mandantId,
                ClientSystemId = clientsystemId,
                WorkplaceId = workstationId
            };
        }

        /// <summary>
        /// Replaces Context with a new model. A null userId leaves UserId unset, and ReadVsd later
        /// sends an unset UserId as "-".
        /// </summary>
        public ContextModel SetContext(string mandantId, string clientSysteId, string workplaceId, string userId = null)
        {
            Context = CreateContextModle(mandantId, clientSysteId, workplaceId);
            if (userId != null)
                Context.UserId = userId;
            return Context;
        }

        /// <summary>
        /// Queries the PIN status of cardHandle over SOAP with the verify PIN type from resources.
        /// Failures go through e.Handle and return null.
        /// </summary>
        public GetPinStatusResponse GetCardPinStatus(string cardHandle)
        {
            try
            {
                var parameters = new GetPinStatus
                {
                    CardHandle = cardHandle,
                    PinTyp = ResourceUtil.GetExp(() => TiAssistCore.CardVerifyPinType),
                    Context = new Schema.CardService.ContextType
                    {
                        ClientSystemId = Context.ClientSystemId,
                        MandantId = Context.MandantId,
                        WorkplaceId = Context.WorkplaceId
                    }
                };

                // Each call creates and disposes its own CardService client, and the current
                // SoapCertificate is attached to each one.
                using (var eventService = new CardService(CardServiceEndpoint))
                {
                    eventService.ClientCertificates.Add(SoapCertificate);
                    return eventService.GetPinStatus(parameters);
                }
            }
            catch (Exception e)
            {
                e.Handle("GetCardPinStatus");
                return null;
            }
        }

        /// <summary>
        /// Verifies the PIN of cardHandle. Unlike the other PIN methods, it passes a failure to
        /// e.Handle and then rethrows, so callers see the exception.
        /// </summary>
        public PinResponseType SendCardPinVerify(string cardHandle)
        {
            try
            {
                var parameters = new VerifyPin()
                {
                    CardHandle = cardHandle,
                    PinTyp = ResourceUtil.GetExp(() => TiAssistCore.CardVerifyPinType),
                    Context = new Schema.CardService.ContextType()
                    {
                        ClientSystemId = Context.ClientSystemId,
                        MandantId = Context.MandantId,
                        WorkplaceId = Context.WorkplaceId
                    }
                };

                using (var eventService = new CardService(CardServiceEndpoint))
                {
                    eventService.ClientCertificates.Add(SoapCertificate);
                    return eventService.VerifyPin(parameters);
                }
            }
            catch (Exception e)
            {
                e.Handle("SendCardPinVerify");
                throw e;
            }
        }

        /// <summary>
        /// Uses the recover PIN type, not the verify type that GetCardPinStatus and
        /// SendCardPinVerify use. Failures log only the message and return null.
        /// </summary>
        public PinResponseType SendCardPinUnblock(string cardHandle)
        {
            try
            {
                var parameters = new UnblockPin()
                {
                    CardHandle = cardHandle,
                    Context = new Schema.CardService.ContextType()
                    {
                        MandantId = Context.MandantId,
                        ClientSystemId = Context.ClientSystemId,
                        WorkplaceId = Context.WorkplaceId
                    },
                    PinTyp = ResourceUtil.GetExp(() => TiAssistCore.RecoverPinType)
                };
                using (var eventService = new CardService(CardServiceEndpoint))
                {
                    eventService.ClientCertificates.Add(SoapCertificate);
                    return eventService.UnblockPin(parameters);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
                return null;
            }

        }

        /// <summary>
        /// Sends ChangePin with the same recover PIN type and the same error handling as
        /// SendCardPinUnblock.
        /// </summary>
        public PinResponseType SendCardPinChange(string cardHandle)
        {
            try
            {
                var parameters = new ChangePin()
                {
                    CardHandle = cardHandle,
                    Context = new Schema.CardService.ContextType()
                    {
                        MandantId = Context.MandantId,
                        ClientSystemId = Context.ClientSystemId,
                        WorkplaceId = Context.WorkplaceId
                    },
                    PinTyp = ResourceUtil.GetExp(() => TiAssistCore.RecoverPinType)
                };
                using (var eventService = new CardService(CardServiceEndpoint))
                {
                    eventService.ClientCertificates.Add(SoapCertificate);
                    return eventService.ChangePin(parameters);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
                return null;
            }

        }

        /// <summary>
        /// Keeps the cards whose CardType equals filterType, in their original order. A null array
        /// throws.
        /// </summary>
        public List<CardInfoType> FilterSIMCardsByType(CardInfoType[] cards, CardTypeType filterType)
        {
            var cardList = new List<CardInfoType>();
            foreach (var card in cards)
            {
                if (card.CardType == filterType)
                {
                    cardList.Add(card);
                }
            }
            return cardList;
        }

        /// <summary>
        /// Logs in with the default credentials from resources, the same pair that
        /// IsLoggedinWithDefaultCredentials compares against.
        /// </summary>
        public bool Login()
        {
            return Login(ResourceUtil.GetExp(() => TiAssistCore.DefaultUserName), ResourceUtil.GetExp(() => TiAssistCore.InitialPassword));
        }

        /// <summary>
        /// Posts the credentials as a form and treats a 303 redirect whose Location lacks "error"
        /// as success. On success it calls Admin, marks the box CONNECTED, stores the credentials,
        /// starts the connectivity checker and sets IsLoggedin. Every other outcome sets IsLoggedin
        /// to false and returns false.
        /// </summary>
        public bool Login(string username, string password)
        {
            var data = new Dictionary<string, string>();
            data.Add(ResourceUtil.GetExp(() => TiAssistCore.LoginUserNameText), username);
            data.Add(ResourceUtil.GetExp(() => TiAssistCore.LoginPasswordText), password);
            data.Add(ResourceUtil.GetExp(() => TiAssistCore.LoginKeyText), ResourceUtil.GetExp(() => TiAssistCore.LoginValueText));
            if (_velrilinRequest.GetType() == typeof(VelrilinRequestV2))
            {
                // The last argument is false in this call, as in the V1 branch, unlike the true
                // that ChangePassword passes. The login response is disposed when the using block
                // ends.
                using (var loginResponse = _velrilinRequest.PostFormBody(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.LoginUriSuffix), data, false))
                {
                    try
                    {
                        ((VelrilinRequestV2)_velrilinRequest).ResetSessionIdCookie(loginResponse, IpAddress);
                        // The root page is fetched and its body read and discarded before the
                        // start page is requested.
                        new StreamReader(_velrilinRequest.Get(IpAddress, "/", "*/*", -1, false).GetResponseStream()).ReadToEnd();
                        // A failure to fetch the start page or to set the token is swallowed here,
                        // so login still goes on to the status check below.
                        try
                        {
                            ((VelrilinRequestV2)_velrilinRequest).SetToken(_velrilinRequest.Get(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.StartPage), "*/*", -1, true), IpAddress);
                        }
                        catch (Exception e) { }
                        // A status other than 303 skips both branches and falls through to the
                        // final false after the using block.
                        if (loginResponse.StatusCode == HttpStatusCode.SeeOther)
                        {
                            // When Location is missing, ToString throws on null. In this V2 branch
                            // the outer catch turns that into false.
                            if (!loginResponse.Headers["Location"].ToString().Contains("error"))
                            {
                                // Admin is called before the state changes, so if it throws, the
                                // catch below returns false and nothing has been marked as
                                // connected.
                                _velrilinRequest.Admin(IpAddress);
                                ConnectionState = VelrilinConnectionStates.CONNECTED;
                                Username = username;
                                Password = password;
                                StartConnectivityChecker();
                                IsLoggedin = true;
                                return true;
                            }
                            else
                            {
                                IsLoggedin = false;
                                return false;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        IsLoggedin = false;
                        return false;
                    }
                }
            }
            else
            {
                // The V1 branch has no cookie or token steps and no catch, so exceptions from the
                // post or a missing Location header propagate to the caller.
                using (HttpWebResponse response = _velrilinRequest.PostFormBody(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.LoginUriSuffix), data, false))
                {

                    if (response.StatusCode == HttpStatusCode.SeeOther)
                    {
                        if (!response.Headers["Location"].ToString().Contains("error"))
                        {
                            _velrilinRequest.Admin(IpAddress);
                            ConnectionState = VelrilinConnectionStates.CONNECTED;
                            Username = username;
                            Password = password;
                            StartConnectivityChecker();
                            IsLoggedin = true;
                            return true;
                        }
                        else
                        {
                            IsLoggedin = false;
                            return false;
                        }
                    }
                }
            }
            IsLoggedin = false;
            return false;

        }

        /// <summary>
        /// Requests the start page with the current ticks formatted into its path and closes the
        /// response when there is one. It then marks the box as logged out and returns false
        /// whatever the device replied.
        /// </summary>
        public bool CheckPassChg()
        {
            _velrilinRequest.Get(IpAddress, string.Format(ResourceUtil.GetExp(() => TiAssistCore.StartPage), DateTime.Now.Ticks), "application/json", -1, true)?.Close();
            IsLoggedin = false;
            return false;
        }

        /// <summary>
        /// ContactId is stored before the request, so it keeps contractNumber even when the post or
        /// the parse fails.
        /// </summary>
        public RegisterResponseModel Register(string contractNumber, string practiceCard)
        {
            ContactId = contractNumber;
            var data = new Dictionary<string, string>
            {
                { "MGM_ZGDP_CONTRACTID", contractNumber },
                { "MGM_ZGDP_SMCB", practiceCard }

            };
            // The contract number and the card value go in a JSON object under two fixed keys,
            // with a 30000 timeout argument.
            var response = _velrilinRequest.PostJsonBody<Dictionary<string, string>>(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.RegisterSuffix), data,30000);
            return JsonConvert.DeserializeObject<RegisterResponseModel>(new StreamReader(response.GetResponseStream()).ReadToEnd());
        }

        /// <summary>
        /// True when the newest status entry with the fixed SHORTNAME has a step other than 7 or 4.
        /// For example, entries {ID 5, step 7} and {ID 6, step 3} select ID 6 and give true. An
        /// empty list and any failure give false.
        /// </summary>
        public bool IsUpdateInstalling()
        {
            try
            {
                using (HttpWebResponse completeStatus = _velrilinRequest.Get(IpAddress, $"{ResourceUtil.GetExp(() => TiAssistCore.CheckUpdateStatus)}?_={DateTime.Now.Ticks}", "text/html",-1,false))
                {
                    var statusTasks = JsonConvert.DeserializeObject<List<VelrilinUpdateResponse>>(new StreamReader(completeStatus.GetResponseStream()).ReadToEnd());
                    if (statusTasks.Count == 0)
                        return false;

                    // Entries with step 7 or 4 are filtered out before ordering, so the newest
                    // remaining entry, not the newest entry overall, decides the result.
                    VelrilinUpdateResponse currentStatus = statusTasks.Where(x => x.SHORTNAME == "kocobox" && x.UPDATE_STATUS_STEP != 7 && x.UPDATE_STATUS_STEP != 4).OrderByDescending(x => x.UPDATE_ID).FirstOrDefault();

                    return (currentStatus != null);
                }
            }
            catch (Exception e)
            {

            }
            return false;
        }

        /// <summary>
        /// Returns the entry with the highest UPDATE_ID for the fixed SHORTNAME, whatever its step.
        /// Returns null for an empty list, when nothing matches, and on any failure, which is
        /// swallowed.
        /// </summary>
        public VelrilinUpdateResponse UpdateInstallingStatus()
        {
            try
            {
                using (HttpWebResponse completeStatus = _velrilinRequest.Get(IpAddress, $"{ResourceUtil.GetExp(() => TiAssistCore.CheckUpdateStatus)}?_={DateTime.Now.Ticks}", "text/html", -1,false))
                {
                    var statusTasks = JsonConvert.DeserializeObject<List<VelrilinUpdateResponse>>(new StreamReader(completeStatus.GetResponseStream()).ReadToEnd());
                    if (statusTasks.Count == 0)
                        return null;

                    return statusTasks.Where(x => x.SHORTNAME == "kocobox").OrderByDescending(x => x.UPDATE_ID).FirstOrDefault();
                }
            }
            catch (Exception e)
            {

            }
            return null;
        }

        /// <summary>
        /// Returns every status entry sorted by UPDATE_ID, newest first. An empty list and any
        /// failure both give null rather than an empty list.
        /// </summary>
        public List<VelrilinUpdateResponse> GetAllUpdateInstallingStatus() {
            try
            {
                using (HttpWebResponse completeStatus = _velrilinRequest.Get(IpAddress, $"{ResourceUtil.GetExp(() => TiAssistCore.CheckUpdateStatus)}?_={DateTime.Now.Ticks}", "text/html", -1,false))
                {
                    var statusTasks = JsonConvert.DeserializeObject<List<VelrilinUpdateResponse>>(new StreamReader(completeStatus.GetResponseStream()).ReadToEnd());
                    Logger.Info(statusTasks);
                    if (statusTasks.Count == 0)
                        return null;
                    return statusTasks.OrderByDescending(x => x.UPDATE_ID).ToList();
                }
            }
            catch (Exception e)
            {

            }
            return null;
        }


        /// <summary>
        /// Enables automatic checks and disables trial updates. When the reply maps NOP to true, it
        /// also asks the device to refresh its download data and returns true.
        /// </summary>
        public bool SetUpdateSettings()
        {
            
            var jsonBody = new Dictionary<string, string>
            {
                {"MGM_KSR_AUTOCHECK", "ENABLE" },
                {"MGM_KSR_SHOW_TRIAL_UPDATES", "DISABLE" }
            };

            var createdResponse = _velrilinRequest.PostJsonBody<Dictionary<string, string>>(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.SetUpdateSettingsSuffix), jsonBody,30000);
            
            // A body of null deserializes to null, and the ContainsKey call below then throws to
            // the caller.
            Dictionary<string, bool> result = JsonConvert.DeserializeObject<Dictionary<string, bool>>(new StreamReader(createdResponse.GetResponseStream()).ReadToEnd());

            if (result.ContainsKey("NOP") && result["NOP"])
            {
                RefreshDownloadData();
            }

            // A missing NOP key gives false, the same as NOP mapped to false.
            return result.ContainsKey("NOP") && result["NOP"];      
        }

        /// <summary>
        /// True only when both auto-download and auto-check are reported as ENABLE. Any other
        /// value, a missing key or a null body gives false.
        /// </summary>
        public bool AreDownloadSettingsSet()
        {
            var createdResponse = _velrilinRequest.Get(IpAddress, $"{ResourceUtil.GetExp(() => TiAssistCore.GetUpdateSettings)}?_={DateTime.Now.Ticks}", "application/json",-1, false);
            Dictionary<string, string> result = JsonConvert.DeserializeObject<Dictionary<string, string>>(new StreamReader(createdResponse.GetResponseStream()).ReadToEnd());

            return (result != null && result.ContainsKey("MGM_KSR_AUTODOWNLOAD") && result.ContainsKey("MGM_KSR_AUTOCHECK") && (result["MGM_KSR_AUTODOWNLOAD"] == "ENABLE") && (result["MGM_KSR_AUTOCHECK"] == "ENABLE"));
        }

        /// <summary>
        /// True when the SIS address field equals the fixed status text. Any exception is logged
        /// and also gives true, while a different value, a missing key or a null body gives false.
        /// </summary>
        public bool IsSISVpnValid()
        {
            try
            {
                var createdResponse = _velrilinRequest.Get(IpAddress, $"{ResourceUtil.GetExp(() => TiAssistCore.VPNServiceUrl)}?_={DateTime.Now.Ticks}", "application/json", -1, false);
                Dictionary<string, string> result =
                    JsonConvert.DeserializeObject<Dictionary<string, string>>(new StreamReader(createdResponse.GetResponseStream()).ReadToEnd());

                return (result != null && result.ContainsKey("VPN_KONZENTRATOR_SIS_IP_ADDRESS") && result["VPN_KONZENTRATOR_SIS_IP_ADDRESS"] == "Kein VPN zu SIS aufgebaut.");
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
                return true;
            }
        }

        /// <summary>
        /// Returns 2 when the update settings body deserializes to null, for example an empty body
        /// or a literal null, and 0 for any object. Unlike AreDownloadSettingsSet, it passes true
        /// as the last Get argument.
        /// </summary>
        public int AreDownloadSettingsAndPasswordExpired()
        {
            var createdResponse = _velrilinRequest.Get(IpAddress, $"{ResourceUtil.GetExp(() => TiAssistCore.GetUpdateSettings)}?_={DateTime.Now.Ticks}", "application/json", -1, true);
            var updateSettings = JsonConvert.DeserializeObject<Dictionary<string, string>>(new StreamReader(createdResponse.GetResponseStream()).ReadToEnd());
            return updateSettings == null ? 2 : 0;
        }

        /// <summary>
        /// Posts an empty JSON object and returns the iccsns list from the reply.
        /// </summary>
        public List<string> GetSMB()
        {
            var jsonBody = new Dictionary<string, string>();
            var createdResponse = _velrilinRequest.PostJsonBody<Dictionary<string, string>>(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.GetSMBSuffix), jsonBody,30000);
            return JsonConvert.DeserializeObject<SMBListResponse>(new StreamReader(createdResponse.GetResponseStream()).ReadToEnd()).iccsns;
        }

        /// <summary>
        /// Posts an empty JSON object, logs the raw reply and parses it. ChangeCTService writes
        /// these settings back.
        /// </summary>
        public CTServiceModel GetCTService()
        {
            var jsonBody = new Dictionary<string, string>();
            var createdResponse = _velrilinRequest.PostJsonBody<Dictionary<string, string>>(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.GetCardTerminalService),jsonBody,30000);
			string text = new StreamReader(createdResponse.GetResponseStream()).ReadToEnd();
			Logger.Info(text);
			return JsonConvert.DeserializeObject<CTServiceModel>(text);
        }
		/// <summary>
		/// Posts an empty JSON object and parses the client system list. Errors are rethrown.
		/// </summary>
		public ClientsystemModel GetClientSystems()
		{
			try
			{
				var jsonBody = new Dictionary<string, string>();
				var createdResponse = _velrilinRequest.PostJsonBody<Dictionary<string, string>>(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.GetClientSystems), jsonBody,30000);
                return JsonConvert.DeserializeObject<ClientsystemModel>(new StreamReader(createdResponse.GetResponseStream()).ReadToEnd());
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// The GET here and the post in SetTLSVerd use the same resource path. The raw body is
        /// logged before parsing.
        /// </summary>
        public TLS_VerdModel GetTLSVerd()
        {
            try
            {
                var createdResponse = _velrilinRequest.Get(IpAddress, $"{ResourceUtil.GetExp(() => TiAssistCore.TLSVerdData)}?_={DateTime.Now.Ticks}",
                    "text/html", -1, false);
                var text = new StreamReader(createdResponse.GetResponseStream()).ReadToEnd();
                Logger.Info(text);
                return JsonConvert.DeserializeObject<TLS_VerdModel>(text);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Posts to the same path that GetTLSVerd reads from, with a 60000 timeout argument.
        /// </summary>
        public OKModel SetTLSVerd(TLS_VerdUpdateModel data)
        {
            try
            {
                var response = _velrilinRequest.PostJsonBody<TLS_VerdUpdateModel>(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.TLSVerdData), data, 60000);
                return JsonConvert.DeserializeObject<OKModel>(new StreamReader(response.GetResponseStream()).ReadToEnd());
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Takes the serial number from the CN of the device certificate and reports it with
        /// FWVersion. It returns whether the reply contains OK, or false when the subject has no
        /// CN.
        /// </summary>
        public bool SendInfoBackHomeAfterUpdate(string FWVersion)
        {
            try
            {
                // The certificate is read from the ServicePoint after the response, so this
                // request must complete first. When no certificate was received, reading Subject
                // throws, and the catch logs and rethrows that.
                var deviceRequest = (HttpWebRequest) WebRequest.Create(_velrilinRequest.GetFormatedIP(IpAddress));
			    deviceRequest.GetResponse().Close();
			    var subject = deviceRequest.ServicePoint.Certificate.Subject;
                if (subject.Contains("CN="))
                {
                    var newString = subject.Remove(0, subject.IndexOf("CN="));
                    // Takes the characters after "CN=" up to the first hyphen. For subject
                    // "CN=ABC-123, O=X", the start is 0 + 3 = 3 and the length is 6 - 2 - 1 = 3,
                    // which gives "ABC". A CN without a hyphen makes the length negative, and
                    // Substring throws.
                    var serialNumber = newString.Substring(newString.IndexOf("CN=") + 3, newString.IndexOf('-') - newString.IndexOf('=') - 1 );
                    Logger.Info("Serial Number : "+serialNumber);

                    // Reports FWVersion and the serial number as query parameters to a fixed
                    // reporting address. Only a reply that contains OK counts as success.
                    var reportResponse = (HttpWebResponse) WebRequest.Create($"http://rollout.example/tiassist/servicetool/version?id=kocoservicetool&version={FWVersion}&sn={serialNumber}").GetResponse();
                    var reply =  new StreamReader(reportResponse.GetResponseStream()).ReadToEnd();
                    reportResponse.Close();
                    Logger.Info("Sent call to :" + $"http://rollout.example/tiassist/servicetool/version?id=kocoservicetool&version={FWVersion}&sn={serialNumber}");

                    return reply.Contains("OK");
                }
                return false;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Makes a request to the device first and reads its certificate subject. It then fetches
        /// Address and returns true when the body contains OK anywhere. Errors are logged and
        /// rethrown.
        /// </summary>
        public bool ActuallySendInfoBackHome(string Address)
        {
            try
            {
                var deviceRequest = (HttpWebRequest)WebRequest.Create(_velrilinRequest.GetFormatedIP(IpAddress));
                deviceRequest.GetResponse().Close();
                var subject = deviceRequest.ServicePoint.Certificate.Subject;
                var reportResponse = (HttpWebResponse)WebRequest.Create( Address).GetResponse();
                var reply = new StreamReader(reportResponse.GetResponseStream()).ReadToEnd();
                reportResponse.Close();
                return reply.Contains("OK");
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Reports to the exit-scenario address from resources through ActuallySendInfoBackHome.
        /// </summary>
        public bool SendInfoBackHomeForExitScenario()
        {
            try
            {
                return ActuallySendInfoBackHome(ResourceUtil.GetExp(() => TiAssistCore.HomeForAfterExit));
                
            }
            catch(Exception ex)
            {
                Logger.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Reports to the file-system-issue address from resources through
        /// ActuallySendInfoBackHome.
        /// </summary>
        public bool SendInfoBackHomeAfterFileSystemError()
        {
			try
			{
                return ActuallySendInfoBackHome(ResourceUtil.GetExp(() => TiAssistCore.HomeForAfterFileSystemIssue));
                
            }
			catch (Exception ex)
			{
				Logger.Error(ex);
				throw ex;
			}
		}

		/// <summary>
		/// Copies exactly eight fields of serviceModel into a change model and posts that. Any
		/// other fields that GetCTService returned are not sent.
		/// </summary>
		public bool ChangeCTService(CTServiceModel serviceModel)
        {
            var changeModel = new CTServiceChangeModel
            {
                CTM_KEEP_ALIVE_INTERVAL = serviceModel.CTM_KEEP_ALIVE_INTERVAL,
                CTM_KEEP_ALIVE_TRY_COUNT = serviceModel.CTM_KEEP_ALIVE_TRY_COUNT,
                CTM_SERVICE_ANNOUNCEMENT_PORT = serviceModel.CTM_SERVICE_ANNOUNCEMENT_PORT,
                CTM_SERVICE_DISCOVERY_CYCLE = serviceModel.CTM_SERVICE_DISCOVERY_CYCLE,
                CTM_SERVICE_DISCOVERY_PORT = serviceModel.CTM_SERVICE_DISCOVERY_PORT,
                CTM_SERVICE_DISCOVERY_TIMEOUT = serviceModel.CTM_SERVICE_DISCOVERY_TIMEOUT,
                CTM_SERVICE_DISCOVERY_TYPE = serviceModel.CTM_SERVICE_DISCOVERY_TYPE,
                CTM_TLS_HS_TIMEOUT = serviceModel.CTM_TLS_HS_TIMEOUT
            };
            var createdResponse = _velrilinRequest.PostJsonBody<CTServiceChangeModel>(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.SetCardTerminalService), changeModel);

            // The whole body is lowercased and searched for "true", so a reply such as {"OK":True}
            // counts as success.
            return (new StreamReader(createdResponse.GetResponseStream()).ReadToEnd().ToLower().Contains("true"));
        }

        /// <summary>
        /// Posts the card number under the key iccsn and returns the reply as a string dictionary.
        /// Errors are rethrown.
        /// </summary>
        public Dictionary<string,string> PrepareDownloadCFG(string iccsn)
        {
            try
            {
                Dictionary<string, string> jsonBody = new Dictionary<string, string>();
                jsonBody.Add("iccsn", iccsn);
                var response = _velrilinRequest.PostJsonBody<Dictionary<string, string>>(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.PrepareDownloadCFGSuffix), jsonBody, 30000);
                return JsonConvert.DeserializeObject<Dictionary<string, string>>(new StreamReader(response.GetResponseStream()).ReadToEnd());
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Posts an empty JSON object. The reply is parsed but discarded, and failures are only
        /// logged, so the caller learns nothing about the outcome.
        /// </summary>
        public void RefreshDownloadData()
        {
            try
            {
                Dictionary<string, string> jsonBody = new Dictionary<string, string>();
                var response = _velrilinRequest.PostJsonBody<Dictionary<string, string>>(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.RetrieveUpdateInfoSuffix), jsonBody, 30000);
                JsonConvert.DeserializeObject<RegisterResponseModel>(new StreamReader(response.GetResponseStream()).ReadToEnd());
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Sends the terminal id under the key CtId, the same key that PairCardTerminal uses.
        /// Failures are only logged.
        /// </summary>
        public void RefreshCTData(string CTID)
        {
            try
            {
                Dictionary<string, string> jsonBody = new Dictionary<string, string>();
                jsonBody.Add("CtId", CTID);
                var response = _velrilinRequest.PostJsonBody<Dictionary<string, string>>(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.RefreshCardTerminal), jsonBody, 30000);
                JsonConvert.DeserializeObject<RegisterResponseModel>(new StreamReader(response.GetResponseStream()).ReadToEnd());
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Tries up to MAX_RETRIES times to read PRODUCTINFORMATION_FW_VERSION and stops at the
        /// first non-empty value. After three misses it returns an empty string.
        /// </summary>
        public string GetInfoServiceDetails()
        {
            try
            {
                string FW_VERSION = string.Empty;
                for (int retries = 0; retries < MAX_RETRIES; retries++)
                {
                    try
                    {
                        var createdResponse = _velrilinRequest.Get(IpAddress, $"{ResourceUtil.GetExp(() => TiAssistCore.RetrieveInfoservice)}?_={DateTime.Now.Ticks}", "application/json", -1, false);
                        var resultDict =
                            JsonConvert.DeserializeObject<Dictionary<string, string>>(
                                new StreamReader(createdResponse.GetResponseStream()).ReadToEnd());
                        // A null or empty dictionary gives an empty string and another attempt. A
                        // dictionary without the key throws KeyNotFoundException, which the inner
                        // catch swallows before the next attempt.
                        FW_VERSION = resultDict == null || resultDict.Count == 0
                            ? string.Empty
                            : resultDict["PRODUCTINFORMATION_FW_VERSION"];
                        if (!string.IsNullOrEmpty(FW_VERSION))
                            break;
                    }
                    catch (Exception)
                    {
                    }
                }

                return FW_VERSION;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return String.Empty;
            }
        }

        /// <summary>
        /// Only a 302 Found status from the info service counts as needing a new password. Any
        /// other status returns false, and request failures propagate.
        /// </summary>
        public bool NeedsChangePassword()
        {
            var createdResponse = _velrilinRequest.Get(IpAddress, $"{ResourceUtil.GetExp(() => TiAssistCore.RetrieveInfoservice)}?_={DateTime.Now.Ticks}", "application/json", -1, false);
            if (createdResponse.StatusCode == HttpStatusCode.Found)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Posts the old password, the new one twice as entry and confirmation, and a fixed action
        /// field. Afterwards it calls Admin, as Login does. Any failure is logged and rethrown.
        /// </summary>
        public void ChangePassword(string oldPassword, string newPassword)
        {
            try
            {
                var data = new Dictionary<string, string>();
                data.Add(ResourceUtil.GetExp(() => TiAssistCore.PasswordText), oldPassword);
                data.Add(ResourceUtil.GetExp(() => TiAssistCore.NewPasswordText), newPassword);
                data.Add(ResourceUtil.GetExp(() => TiAssistCore.NewPasswordConfirmationtext), newPassword);
                data.Add(ResourceUtil.GetExp(() => TiAssistCore.ChangePasswordText), ResourceUtil.GetExp(() => TiAssistCore.ChangePasswordValue));
                // The last argument is true here, unlike Login. The final ResponseUri is what gets
                // checked below.
                HttpWebResponse response = _velrilinRequest.PostFormBody(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.ChangePwdUriSufix), data, true);
                // Detects failure by a case-insensitive "changepwderror" in the response URI. A
                // null response skips this check and goes straight to Admin.
                if (response != null && response.ResponseUri.ToString().ToLower().Contains("changepwderror"))
                {
                    throw new Exception("Invalid password");
                }
                _velrilinRequest.Admin(IpAddress);
                Logger.Info("Finished change password");
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw;
            }
        }

        public OKModel ChangeDNS()
        {
            ChangeDNSInput input = new ChangeDNSInput
            {
                DNS_DOMAIN_LEKTR = "konnektor.local",
                DNS_DOMAIN_VPN_ZUGD_INT = "vpnzugd-ref.accessprovider.example",
                DNS_SERVERS_INT = new List<DNSSERVERSINT>
                {
                    new DNSSERVERSINT("8.8.8.8"),
                    new DNSSERVERSINT("8.8.4.4")
                }
            };
            var response = _velrilinRequest.PostJsonBody<ChangeDNSInput>(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.ChangeDnsUriSuffix), input);
            return JsonConvert.DeserializeObject<OKModel>(new StreamReader(response.GetResponseStream()).ReadToEnd());
        }

        /// <summary>
        /// Reads the management settings, changes only MGM_LU_ONLINE to the name of isOnline, and
        /// posts the whole model back. The read and the write are two separate requests.
        /// </summary>
        public StoreMessageResponseModel SetManagementOnline(VelrilinStates isOnline)
        {
            var retrievedText = string.Empty;
            using (var response = _velrilinRequest.Get(IpAddress, $"{ResourceUtil.GetExp(() => TiAssistCore.ManagementRetrieveUriSuffix)}?_={DateTime.Now.Ticks}", "application/json",30000,false))
            {
                retrievedText = new StreamReader(response.GetResponseStream()).ReadToEnd();
                // A Location header that contains login or error returns a failure model before
                // parsing. Any other Location, or no Location, goes on to the parse.
                if (response.Headers["Location"] != null)
                {
                    if (response.Headers["Location"].Contains("login"))
                    {
                        return new StoreMessageResponseModel
                        {
                            MESSAGE = "Must login first",
                            OK = false
                        };
                    }
                    else if (response.Headers["Location"].Contains("error"))
                    {
                        return new StoreMessageResponseModel
                        {
                            MESSAGE = $"Error - {retrievedText}",
                            OK = false
                        };
                    }
                }
            }

            // An empty body skips the store and falls through to the "no response" model at the
            // end.
            if (!string.IsNullOrEmpty(retrievedText))
            {
                var retrievedManagement = JsonConvert.DeserializeObject<AdministrationManagementModel>(retrievedText);
                // Enum ToString gives the member name, so that name is what the device receives.
                retrievedManagement.MGM_LU_ONLINE = isOnline.ToString();
                using (var response = _velrilinRequest.PostJsonBody<AdministrationManagementModel>(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.ManagementStoreUriSuffix), retrievedManagement))
                {
                    // A null response from the store call is reported as a connection timeout
                    // instead of throwing.
                    if (response != null)
                        return JsonConvert.DeserializeObject<StoreMessageResponseModel>(new StreamReader(response.GetResponseStream()).ReadToEnd());
                    else
                        return new StoreMessageResponseModel
                        {
                            OK = false,
                            MESSAGE = "Connection timeout"
                        };
                }
            }
            return new StoreMessageResponseModel
            {
                MESSAGE = "error = no response",
                OK = false
            };
        }

        /// <summary>
        /// Downloads the TSL from tslFileUri and uploads it to the device under a fixed file name
        /// and text/xml. A null or empty download returns a failure model without uploading.
        /// </summary>
        public UploadResponseModel UploadTSL(string tslFileUri)
        {
            // The certificate service page is requested and its response closed without being
            // read, before the download and upload.
            using (var response = _velrilinRequest.Get(IpAddress, $"{ResourceUtil.GetExp(() => TiAssistCore.CerfificateServiceWebPage)}?_={DateTime.Now.Ticks}", "text/html", 30000,false))
            {
            }
            var certData = NetworkUtils.Download(tslFileUri);

            if (certData != null && certData.Length > 0)
            {
                // The upload name is always TSL-testref.xml, whatever tslFileUri points to.
                using (var response = _velrilinRequest.PostFile(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.UploadTslUriSuffix), certData, "TSL-testref.xml", "text/xml"))
                {
                    return JsonConvert.DeserializeObject<UploadResponseModel>(new StreamReader(response.GetResponseStream()).ReadToEnd());
                }
            }
            else
            {
                return new UploadResponseModel
                {
                    errorInSysLog = "download file invalid",
                    OK = false
                };
            }
        }

        /// <summary>
        /// Uploads a local update file with a 600000 timeout argument. Any failure, including a
        /// missing file, is logged and returned as the same failure model as an empty file.
        /// </summary>
        public UploadResponseModel UploadUpdate(string FileLocation)
        {
            try
            {
                var certData = File.ReadAllBytes(FileLocation);
                if (certData != null && certData.Length > 0)
                {
                    // Chooses the media type from the text after the last dot. For example,
                    // "fw.zip" gives the zip type and "fw.sig" gives octet-stream, while "fw.bin"
                    // leaves the type empty.
                    var temp = FileLocation.Split('.').Last();
                    string mediaType = String.Empty;
                    if (temp.ToLower().Contains("zip"))
                        mediaType = "application/x-zip-compressed";
                    if (temp.ToLower().Contains("sig"))
                        mediaType = "application/octet-stream";

                    using (var response = _velrilinRequest.PostFile(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.UploadUpdateFile), certData, Path.GetFileName(FileLocation), mediaType, 600000))
                    {

                        return JsonConvert.DeserializeObject<UploadResponseModel>(
                            new StreamReader(response.GetResponseStream()).ReadToEnd());
                    }
                }
                else
                {
                    return new UploadResponseModel
                    {
                        errorInSysLog = "download file invalid",
                        OK = false
                    };
                }
            }
            catch (Exception e)
            {
                // Read errors and upload errors end here with the same message as an empty file,
                // so the two cannot be told apart from the result.
                Logger.Error(e);
                return new UploadResponseModel
                {
                    errorInSysLog = "download file invalid",
                    OK = false
                };
            }
        }

        /// <summary>
        /// Works like UploadTSL: it requests the page, downloads the file and uploads it under the
        /// fixed name vpnk-ca1.crl with the PKIX CRL media type.
        /// </summary>
        public UploadResponseModel UploadCRL(string crlFileUri)
        {
            using (var response = _velrilinRequest.Get(IpAddress, $"{ResourceUtil.GetExp(() => TiAssistCore.CerfificateServiceWebPage)}?_={DateTime.Now.Ticks}", "text/html", 30000,false))
            {
            }
            var certData = NetworkUtils.Download(crlFileUri);

            if (certData != null && certData.Length > 0)
            {
                using (var response = _velrilinRequest.PostFile(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.UploadCrlUriSuffix), certData, "vpnk-ca1.crl", "application/pkix-crl"))
                {
                    return JsonConvert.DeserializeObject<UploadResponseModel>(new StreamReader(response.GetResponseStream()).ReadToEnd());
                }
            }
            else
            {
                return new UploadResponseModel
                {
                    errorInSysLog = "download file invalid",
                    OK = false
                };
            }
        }

        /// <summary>
        /// Posts CTID and CORRELATION as a JSON object and parses an OKModel. Failures propagate.
        /// </summary>
        public OKModel CorrelateCardTerminal(string CTID, string correlation)
        {
            var data = new Dictionary<string, string>();
            data.Add("CTID", CTID);
            data.Add("CORRELATION", correlation);
            var response = _velrilinRequest.PostJsonBody<Dictionary<string, string>>(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.CorelateCTUriSuffix), data);
            return JsonConvert.DeserializeObject<OKModel>(new StreamReader(response.GetResponseStream()).ReadToEnd());
        }

        /// <summary>
        /// Builds one perform-update body from an optional connector update and an optional
        /// terminal update. It returns true once the post completes, and false after any exception,
        /// which is logged.
        /// </summary>
        public bool SetUpdateForSpecifiedTime(UpdateResponse connectorUpdate, CardTerminalUpdateResponse terminalUpdate)
        {
            try
            {
                Dictionary<string, object> dynamicJsonBody = new Dictionary<string, object>();

                Dictionary<string, string> ConnectorDict = new Dictionary<string, string>();
                if (connectorUpdate != null)
                {
                    ConnectorDict.Add("check", connectorUpdate.check.ToString());

                    // An EXECUTIONTIME of 100 or less is sent as null. For example, 50 becomes
                    // null and 1500 becomes "1500".
                    if (connectorUpdate.EXECUTIONTIME <= 100)
                    {
                        ConnectorDict.Add("EXECUTIONTIME", null);
                    }
                    else
                    {
                        ConnectorDict.Add("EXECUTIONTIME", connectorUpdate.EXECUTIONTIME.ToString());
                    }
                    // These fields are converted with ToString, so a null field throws here, and
                    // the method returns false without posting.
                    ConnectorDict.Add("FW_VERSION", connectorUpdate.FW_VERSION.ToString());
                    ConnectorDict.Add("FW_VERSION_CURRENT", connectorUpdate.FW_VERSION_CURRENT.ToString());
                    ConnectorDict.Add("HW_VERSION", connectorUpdate.HW_VERSION.ToString());
                    ConnectorDict.Add("IS_NEWER", connectorUpdate.IS_NEWER.ToString());
                    ConnectorDict.Add("SHORTNAME", connectorUpdate.SHORTNAME.ToString());
                    ConnectorDict.Add("UPDATE_ID", connectorUpdate.UPDATE_ID.ToString());
                    ConnectorDict.Add("UPDATE_ID_SUFFIX", connectorUpdate.UPDATE_ID_SUFFIX.ToString());
                    ConnectorDict.Add("VENDOR_ID", connectorUpdate.VENDOR_ID.ToString());
                    dynamicJsonBody.Add("CONNUPDATE", ConnectorDict);
                }

                Dictionary<string, string> cardUpdates = new Dictionary<string, string>();
                if (terminalUpdate != null)
                {
                    cardUpdates.Add("HW_VERSION", terminalUpdate.HW_VERSION);
                    cardUpdates.Add("CTID", terminalUpdate.CTID);
                    cardUpdates.Add("SHORTNAME", terminalUpdate.SHORTNAME);
                    cardUpdates.Add("FW_VERSION_CURRENT", terminalUpdate.FW_VERSION_CURRENT);
                    cardUpdates.Add("UPDATE_ID", terminalUpdate.UPDATE_ID);
                    cardUpdates.Add("IS_NEWER", terminalUpdate.IS_NEWER.ToString());
                    cardUpdates.Add("check", terminalUpdate.check.ToString());
                    cardUpdates.Add("FW_VERSION", terminalUpdate.FW_VERSION);
                    cardUpdates.Add("UPDATE_ID_SUFFIX", terminalUpdate.UPDATE_ID_SUFFIX);
                    cardUpdates.Add("VENDOR_ID", terminalUpdate.VENDOR_ID);
                    // CTUPDATES is always present in the body: either a list with exactly one
                    // terminal entry, or null. CONNUPDATE is left out entirely when connectorUpdate is
                    // null.
                    dynamicJsonBody.Add("CTUPDATES", new List<Dictionary<string, string>>());
                    ((List<Dictionary<string, string>>) dynamicJsonBody["CTUPDATES"]).Add(cardUpdates);
                }
                else
                {
                    // With no terminal update, CTUPDATES is still sent, with the value null.
                    dynamicJsonBody.Add("CTUPDATES",null);
                }
                // The reply body is read and discarded. True means only that the post raised no
                // exception, not that the device accepted the update.
                var response = _velrilinRequest.PostJsonBody<Dictionary<string,object>>(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.PerformUpdateSuffix), dynamicJsonBody);
                new StreamReader(response.GetResponseStream()).ReadToEnd();
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return false;
            }
        }

        /// <summary>
        /// First step of pairing: posts the terminal id and returns a model whose ACTION_ID
        /// PairCardTerminalFinishing needs.
        /// </summary>
        public CTPairingResponseModel PairCardTerminal(string CTID)
        {
            var data = new Dictionary<string, string>();
            data.Add("CtId", CTID);
            var response = _velrilinRequest.PostJsonBody<Dictionary<string, string>>(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.PairCTUriSuffix), data);
            return JsonConvert.DeserializeObject<CTPairingResponseModel>(new StreamReader(response.GetResponseStream()).ReadToEnd());
        }

        /// <summary>
        /// Second step of pairing: it confirms the action from PairCardTerminal with activation and
        /// fingerprint flags set to true, using a 40000 timeout argument.
        /// </summary>
        public OKModel PairCardTerminalFinishing(string CTID, CTPairingResponseModel pairing)
        {
            try
            {
                var data = new Dictionary<string, object>();
                // The key is written with a hyphen, ACTION-ID, even though the model property uses
                // an underscore.
                data.Add("ACTION-ID", pairing.ACTION_ID);
                data.Add("CtId", CTID);
                data.Add("Activate", true);
                data.Add("FingerprintOK", true);
                var response = _velrilinRequest.PostJsonBody<Dictionary<string, object>>(IpAddress,
                    ResourceUtil.GetExp(() => TiAssistCore.PairCTFinishingUriSuffix), data, 40000);
                return JsonConvert.DeserializeObject<OKModel>(new StreamReader(response.GetResponseStream()).ReadToEnd());
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Reads the terminal list as a form post. An empty body gives an empty model, and any
        /// exception gives null after logging, which AreKTNamesInvalid then treats as a failure.
        /// </summary>
        public CTResponseModel GetCardTerminals()
        {
            try
            {
                var data = new Dictionary<string, string>();
                // Asks for page 1 with 100 rows.
                data.Add("page", "1");
                data.Add("rows", "100");
                var response = _velrilinRequest.PostFormBody(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.GetCardTerminalsUriSuffix), data,false);
                var stringResponse = new StreamReader(response.GetResponseStream()).ReadToEnd();
                Logger.Info(stringResponse);
                if (string.IsNullOrEmpty(stringResponse))
                {
                    Logger.Info("The call returned an empty stream");
                    return new CTResponseModel();
                }
                else
                {
                    Logger.Info("replacing  * noch nicht bekannt * from the call");
                    // Replaces the placeholder string in SLOTS_USED with an empty array, in both
                    // spacings, so that the field can deserialize as a list.
                    stringResponse = stringResponse.Replace("\"SLOTS_USED\":\"* noch nicht bekannt *\"", "\"SLOTS_USED\":[]");
                    stringResponse = stringResponse.Replace("\"SLOTS_USED\":\" * noch nicht bekannt * \"", "\"SLOTS_USED\":[]");
                    Logger.Info("finished replacing unparseable string");
                    Logger.Info(stringResponse);
                    return JsonConvert.DeserializeObject<CTResponseModel>(stringResponse);
                }
            }
            catch (Exception e)
            {
                Logger.Error("Error in CT info");
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Posts to the same path as GetCardUpdateInfo, but logs the raw reply and parses it as a
        /// CTCardUpdateModel.
        /// </summary>
        public CTCardUpdateModel GetCardTerminalUpdateInfo()
        {
            var createdResponse = _velrilinRequest.Post(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.PostUpdateCardTerminals));
            var result = new StreamReader(createdResponse.GetResponseStream()).ReadToEnd();
            Logger.Info(result);
            return JsonConvert.DeserializeObject<CTCardUpdateModel>(result);
        }

        /// <summary>
        /// Reads the information model as JSON. The _ query parameter carries the current tick
        /// count, so each request URL differs. Errors are rethrown.
        /// </summary>
        public InfoModel GetInformationModel()
        {
            try
            {
                var createdResponse = _velrilinRequest.Get(IpAddress, $"{ResourceUtil.GetExp(() => TiAssistCore.InfomodellUriSuffix)}?_={DateTime.Now.Ticks}", "application/json",-1,false);
                var result = new StreamReader(createdResponse.GetResponseStream()).ReadToEnd();
                return JsonConvert.DeserializeObject<InfoModel>(result);
            }
            catch (Exception e) { throw e; }
        }

        /// <summary>
        /// Returns the OK flag of the reply. A null reply makes createdResponse null and throws to
        /// the caller.
        /// </summary>
        public bool SaveInformationModell(InfoModel infomodell)
        {
            var response = _velrilinRequest.PostJsonBody<InfoModel>(IpAddress,$"{ResourceUtil.GetExp(() => TiAssistCore.SaveInfomodellUriSuffix)}?_={DateTime.Now.Ticks}", infomodell);
            var createdResponse = JsonConvert.DeserializeObject<PostResponseModel>(new StreamReader(response.GetResponseStream()).ReadToEnd());
            return createdResponse.OK;
        }

        /// <summary>
        /// Reads insurance card data over SOAP with online check and online receipt enabled. It
        /// uses the context passed in, not the Context property, and lets exceptions propagate.
        /// </summary>
        public ReadVSDResponse ReadVsd(ContextModel context, string egkHandle, string smbcHandle)
        {
            var VSDParameters = new ReadVSD
            {
                Context = new Schema.VSDService.ContextType()
            };
            // The client is created before the parameters are filled in, and the using block below
            // disposes it after ReadVSD.
            VSDService vsdService = new VSDService(VSDServiceEndpoint);
            vsdService.ClientCertificates.Add(SoapCertificate);
            VSDParameters.Context.ClientSystemId = context.ClientSystemId;
            VSDParameters.Context.MandantId = context.MandantId;
            VSDParameters.Context.WorkplaceId = context.WorkplaceId;
            // A missing UserId is sent as "-".
            VSDParameters.Context.UserId = context.UserId != null ? context.UserId : "-";

            // smbcHandle goes to HpcHandle and egkHandle to EhcHandle.
            VSDParameters.HpcHandle = smbcHandle;
            VSDParameters.EhcHandle = egkHandle;
            VSDParameters.PerformOnlineCheck = true;
            VSDParameters.ReadOnlineReceipt = true;

            using (vsdService)
            {
                return vsdService.ReadVSD(VSDParameters);
            }
        }

        /// <summary>
        /// Reads the VSDM configuration as JSON with a tick-count query parameter. Errors are
        /// rethrown.
        /// </summary>
        public VsdmConfigurationModel GetVsdmConfiguration()
        {
            try
            {
                var createdResponse = _velrilinRequest.Get(IpAddress, $"{ResourceUtil.GetExp(() => TiAssistCore.VsdmConfigurationRetrieveUriSuffix)}?_={DateTime.Now.Ticks}", "application/json",-1,false);
                var result = new StreamReader(createdResponse.GetResponseStream()).ReadToEnd();
                return JsonConvert.DeserializeObject<VsdmConfigurationModel>(result);
            }
            catch (Exception e) { throw e; }
        }

        /// <summary>
        /// Posts the configuration and returns the OK flag of the reply. Errors are rethrown.
        /// </summary>
        public bool SaveVsdmConfiguration(VsdmConfigurationModel infomodell)
        {
            try
            {
                var response = _velrilinRequest.PostJsonBody<VsdmConfigurationModel>(IpAddress, $"{ResourceUtil.GetExp(() => TiAssistCore.VsdmConfigurationStoreUriSuffix)}?_={DateTime.Now.Ticks}", infomodell);
                var createdResponse = JsonConvert.DeserializeObject<PostResponseModel>(new StreamReader(response.GetResponseStream()).ReadToEnd());
                return createdResponse.OK;
            }
            catch (Exception e)
            { throw e; }
        }

        /// <summary>
        /// Posts an empty JSON object and returns the KEY field of the reply.
        /// </summary>
        public string NewReceiptKey()
        {
            var response = _velrilinRequest.PostJsonBody<object>(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.NewReceiptKeyUriSuffix), new { });
            var createdResponse = JsonConvert.DeserializeObject<NewReceiptKeyResponse>(new StreamReader(response.GetResponseStream()).ReadToEnd());
            return createdResponse.KEY;
        }

        /// <summary>
        /// Sets the device clock from network time, passing a 2 second interval and MAX_RETRIES to
        /// Retry.Do. The result is always a model: from the device, a timeout model, or an error
        /// model built from all the exception messages.
        /// </summary>
        public StoreMessageResponseModel SyncClock()
        {
            StoreMessageResponseModel storeMessage = new StoreMessageResponseModel();
            try
            {
                Retry.Do(() =>
                {
                    // The network time is fetched inside the retried action, so each attempt sends
                    // a fresh time.
                    var date = NetworkUtils.GetNetworkTime();
                    // The format gives day.month.year hour:minute:second with a 24-hour clock. yyy
                    // prints at least three year digits, so a four-digit year stays whole.
                    using (var response = _velrilinRequest.PostJsonBody<SetSystemTimeRequestModel>(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.SetSystemTimeUriSuffix), new SetSystemTimeRequestModel { TIME_TO_SET = date.ToString("dd.MM.yyy HH:mm:ss")},20000))
                    {
                        if(response==null)
                            storeMessage = new StoreMessageResponseModel { OK = false, MESSAGE = "Connection timeout" };
                        else
                            storeMessage = JsonConvert.DeserializeObject<StoreMessageResponseModel>(new StreamReader(response.GetResponseStream()).ReadToEnd());
                    }
                }, TimeSpan.FromSeconds(2), MAX_RETRIES);
            }
            catch (Exception ex)
            {
                // storeMessage may already hold a model from an earlier attempt. Only its OK and
                // MESSAGE are overwritten here.
                ex.Handle("SyncClock");
                storeMessage.OK = false;
                storeMessage.MESSAGE = "Error - " + ex.GetAllMessages();
            }
            return storeMessage;
        }

        /// <summary>
        /// Login sets this to CONNECTED and checkConnection sets it to NOT_CONNECTED. The checker
        /// compares it to decide which event to raise.
        /// </summary>
        public VelrilinConnectionStates ConnectionState { get; set; }

        /// <summary>
        /// Raised from the timer thread once per outage, when a ping fails while the state is
        /// CONNECTED.
        /// </summary>
        public event EventHandler ConnectionLost;

        /// <summary>
        /// Raised from the timer thread after the device answers again and a new login has been
        /// attempted, whether or not that login succeeded.
        /// </summary>
        public event EventHandler ConnectionEstablished;

        /// <summary>
        /// The same fallback as the constructor, with the endpoints rebuilt for the version chosen.
        /// </summary>
        public void ReInit()
        {
            // When Init succeeds with the current request type, nothing else changes, including
            // the endpoints and MainVersion.
            try
            {
                if (!_velrilinRequest.Init(this.IpAddress))
                {
                    _velrilinRequest = new VelrilinRequestV2();
                    _velrilinRequest.Init(this.IpAddress);
                    MainVersion = 2;
                    SetupEndpoints();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Timer callback. The timer is one-shot, so every path that should keep watching re-arms
        /// it with Change(10000, Timeout.Infinite), which means the next check runs 10 seconds
        /// later. On a failed ping, only the CONNECTED to NOT_CONNECTED transition raises
        /// ConnectionLost, so the event fires once per outage and not on every tick. Any exception
        /// is logged and swallowed, and that also leaves the timer un-armed.
        /// </summary>
        private void checkConnection(object info)
        {
            try
            {
                // box is the same instance that StartConnectivityChecker passed as timer state, so
                // box.Login below logs this box in again.
                VelrilinBox box = (VelrilinBox)info;
                if (_velrilinRequest.Ping(this.IpAddress))
                {
                    if (VelrilinConnectionStates.NOT_CONNECTED == this.ConnectionState)
                    {
                        // Dropping the reference means this run does not re-arm the timer. A
                        // successful Login creates a new timer, and a failed one leaves CheckTimer
                        // null, so checking stops.
                        CheckTimer = null;
                        if (!_velrilinRequest.Init(this.IpAddress))
                        {
                            _velrilinRequest = new VelrilinRequestV2();
                            _velrilinRequest.Init(this.IpAddress);
                            MainVersion = 2;
                            SetupEndpoints();
                        }
                        // The Login result is not checked, and ConnectionEstablished is raised
                        // either way.
                        box.Login(this.Username, this.Password);
                        ConnectionEstablished?.Invoke(this, null);
                    }
                    else
                    {
                        // The device is still reachable and the state is unchanged, so the same
                        // timer is armed for another single check.
                        CheckTimer?.Change(10000, Timeout.Infinite);
                    }
                }
                else
                {
                    if (VelrilinConnectionStates.CONNECTED == this.ConnectionState)
                    {
                        this.ConnectionState = VelrilinConnectionStates.NOT_CONNECTED;
                        ConnectionLost?.Invoke(this, null);
                    }
                    // Re-armed after every failed ping, whether or not the state changed, so the
                    // checks continue through the outage.
                    CheckTimer?.Change(10000, Timeout.Infinite);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Check Connection died", ex);
            }
        }

        /// <summary>
        /// Posts ctUpdateModel to the terminal update path; the password argument is not added to
        /// the body here. Failures are logged, passed to e.Handle and not rethrown.
        /// </summary>
        public void SetTerminalAdminPassword(string password, CTUpdateModel ctUpdateModel)
        {
            try
            {
                var response = _velrilinRequest.PostJsonBody<object>(IpAddress, ResourceUtil.GetExp(() => TiAssistCore.UpdateCT), ctUpdateModel);
                JsonConvert.DeserializeObject<PostResponseModel>(new StreamReader(response.GetResponseStream()).ReadToEnd());
            }
            catch (Exception e)
            {
                Logger.Info("Set Admin Password Failed");
                e.Handle("SetTerminalAdminPassword");
            }
        }

        /// <summary>
        /// Asks the device to restart. It returns true when the post and the parse succeed, and
        /// false after e.Handle has processed a failure.
        /// </summary>
        public bool Reboot()
        {
            try
            {
                var createdResponse = _velrilinRequest.Post(IpAddress,ResourceUtil.GetExp(() => TiAssistCore.ReebotSufix));
                JsonConvert.DeserializeObject<PostResponseModel>(new StreamReader(createdResponse.GetResponseStream()).ReadToEnd());
            }
            catch (Exception e)
            {
                Logger.Info("Restart Failed");
                e.Handle("Reboot");
                return false;
            }
            Logger.Info("Restarting Box");
            return true;
        }

        /// <summary>
        /// Only the timer callback re-arms this timer, and StopConnectivityChecker stops and
        /// disposes it. It is public and settable, so outside code can also replace it.
        /// </summary>
        public Timer CheckTimer { get; set; } = null;
        /// <summary>
        /// Set only by UseAuthenticationCertificate and attached to every SOAP client in this
        /// class.
        /// </summary>
        public X509Certificate2 SoapCertificate { get; private set; }

        /// <summary>
        /// Called only from Login after a successful login.
        /// </summary>
        private void StartConnectivityChecker()
        {
            // dueTime 10000 with an infinite period makes a single callback 10 seconds from now.
            // checkConnection re-arms it itself, so the checks never overlap.
            CheckTimer = new Timer(checkConnection, this, 10000, Timeout.Infinite);
        }

        /// <summary>
        /// Called only from Dispose.
        /// </summary>
        private void StopConnectivityChecker()
        {
            // A box that never logged in, or whose re-login failed, has no checker to stop.
            CheckTimer?.Change(Timeout.Infinite, Timeout.Infinite);
            CheckTimer?.Dispose();
            CheckTimer = null;
        }

        /// <summary>
        /// Status entry of the update list that Newtonsoft.Json fills by field name. UPDATE_ID
        /// orders entries from newest to oldest, and UPDATE_STATUS_STEP is compared against 7 and 4
        /// in IsUpdateInstalling.
        /// </summary>
        public class VelrilinUpdateResponse
        {
            public string EXECUTIONERROR;
            public string SHORTNAME;
            public string UPDATE_STATUS_DESC;
            /// <summary>
            /// A long, matched numerically in IsUpdateInstalling.
            /// </summary>
            public long UPDATE_STATUS_STEP;
            /// <summary>
            /// Kept as a string here, while UpdateResponse.EXECUTIONTIME is compared as a number in
            /// SetUpdateForSpecifiedTime.
            /// </summary>
            public string EXECUTIONTIME;
            public long UPDATE_ID;
            public string ADDITIONAL_INFO;
            public string FW_VERSION;
            public string UPDATE_STATUS_ENUM_NAME;
            public string VENDOR_ID;
        }


        #endregion
    }
}
