/*
 * Checks a license key against the Keygen licensing API and keeps the last signed answer in an
 * encrypted file. GetLicenseData reads the cached validation result. It asks the server again when
 * the cache belongs to another machine fingerprint or is past its ten-hour or license expiry.
 * RetrieveLicenseDataFromServer posts the key scoped to this machine's fingerprint, verifies the
 * Ed25519 response signature, and caches responses that carry an expiry. ValidateLicenseResponse
 * maps a response to a status; ActiveDevice registers the machine and validates again when the
 * server reports it is not registered.
 */
using LORVODOR.FileManager.BL;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Utilities.Encoders;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace LORVODOR.FileManager.BL.Services
{
    public class LicenseService
    {
        /// <summary>
        /// Cache files live in a subfolder of the user's roaming application-data folder; the
        /// constructor creates it, so reads and writes need not.
        /// </summary>
        private readonly string _cacheFolderPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "Northwind Tools\\cache");

        private const string KeygenPublicKey = "YOUR_KEYGEN_PUBLIC_KEY_HEX";
        private const string KeygenAccountId = "YOUR_KEYGEN_ACCOUNT_ID";
        private readonly RestClient _client;
        private readonly MachineFingerprintService _fingerprintService;
        private readonly IEncryptionService _encryptionService;

        public LicenseService()
        {
            _client = new RestClient("https://api.keygen.sh");
            _fingerprintService = new MachineFingerprintService();
            _encryptionService = new EncryptionService();
            Directory.CreateDirectory(_cacheFolderPath);
        }

        /// <summary>
        /// Decrypts and deserializes the cache file for key, checks the stored signature against
        /// the stored body again, and returns that body parsed as a dictionary. It returns null
        /// when the file is missing, holds no Data or fails the check. cacheObject is already set
        /// on a failed check, so the caller still receives it. Decryption and JSON errors are not
        /// caught here.
        /// </summary>
        private Dictionary<string, object> GetCache(string key, out CacheObject cacheObject)
        {
            cacheObject = null;
            Dictionary<string, string> cache;
            try
            {
                string licenseFilePath = Path.Combine(_cacheFolderPath, key + ".enc");
                if (!System.IO.File.Exists(licenseFilePath))
                {
                    return null;
                }
                // Read the encrypted file
                string encryptedLicenseData = File.ReadAllText(licenseFilePath);
                string licenseData = _encryptionService.Decrypt(encryptedLicenseData);

                cacheObject = JsonSerializer.Deserialize<CacheObject>(licenseData);
                cache = cacheObject?.Data;

                if (cacheObject?.Data == null)
                {
                    Console.WriteLine("[INFO] [GetCache] Cache invalid: key={0}", key);
                    return null;
                }
            }
            catch (FileNotFoundException)
            {
                Console.WriteLine("[INFO] [GetCache] Cache miss: key={0}", key);

                return null;
            }

            Console.WriteLine("[INFO] [GetCache] Cache hit: key={0}", key);

            var target = cache["target"];
            var body = cache["body"];
            var date = cache["date"];
            var signature = cache["signature"];
            // The digest is recomputed from the stored body rather than read from the cache, so an
            // edited body no longer matches the signature.
            var bytes = Encoding.UTF8.GetBytes(body);
            var digest = GetDigest(bytes);

            // Verify the signature of the cached response
            if (!VerifyResponseSignature(target, date, digest, signature))
            {
                Console.WriteLine("[ERROR] [GetCache] Invalid cache signature! It has likely been tampered with.");

                return null;
            }

            return SimpleJson.DeserializeObject<Dictionary<string, object>>(body);
        }

        /// <summary>
        /// Stores the response's signature parts and raw body with the license key, the fingerprint
        /// used, a cache deadline ten hours from now in local time and the license's own expiry,
        /// overwriting the file for key.
        /// </summary>
        private CacheObject SetCache(string key, IRestResponse response, string licenseKey,
                                                        string fingerprint, DateTime? licenseExpiry)
        {
            // Cache the response for the next ten hours for the supplied license
            string licenseFilePath = Path.Combine(_cacheFolderPath, key + ".enc");

            var cacheObject = new CacheObject
            {
                Data = GetResponseParams(response),
                Fingerprint = fingerprint,
                Key = licenseKey,
                Expiry = DateTime.Now.AddHours(10),
                MainExpiry = licenseExpiry
            };

            string jsonData = JsonSerializer.Serialize(cacheObject);

            // Encrypt the JSON string
            string encryptedData = _encryptionService.Encrypt(jsonData);

            // Write the encrypted data to the file
            File.WriteAllText(licenseFilePath, encryptedData);

            return cacheObject;
        }

        /// <summary>
        /// When the cache has a key but another fingerprint, or now is past either deadline, the
        /// key is revalidated on the server and that result replaces the cache. With no cache, or
        /// no key in it, the cached result, possibly null, is returned as is.
        /// </summary>
        public Dictionary<string, object> GetLicenseData(out CacheObject cacheObject)
        {
            var cachedLicenseObject = GetCachedLicenseData(out cacheObject);
            if (!string.IsNullOrEmpty(cacheObject?.Key))
            {
                if (cacheObject?.Fingerprint != _fingerprintService.GetMachineInfo().Fingerprint)
                {
                    return RetrieveLicenseDataFromServer(cacheObject.Key, out cacheObject);
                }
                // A null MainExpiry makes its comparison false, so only the ten-hour deadline
                // applies; for example a cache written at 08:00 fails this check after 18:00.
                if (DateTime.Now > cacheObject?.Expiry ||
                    DateTime.Now > cacheObject?.MainExpiry)
                {
                    return RetrieveLicenseDataFromServer(cacheObject.Key, out cacheObject);
                }
            }
            return cachedLicenseObject;
        }

        private Dictionary<string, object> GetCachedLicenseData(out CacheObject cacheObject)
        {
            var licenseObject = GetCache("validate", out cacheObject);
            return licenseObject;
        }

        /// <summary>
        /// Runs ipconfig through cmd.exe and waits for it to finish, which works only on Windows. A
        /// failure to start it is logged and rethrown, which aborts the validation that called it.
        /// </summary>
        private void FlushDns()
        {
            try
            {
                ProcessStartInfo processStartInfo = new()
                {
                    FileName = "cmd.exe",
                    Arguments = "/c ipconfig /flushdns",
                    CreateNoWindow = true
                };

                using Process? process = Process.Start(processStartInfo);
                process?.WaitForExit();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        public Dictionary<string, object> RetrieveLicenseDataFromServer(string licenseKey, out CacheObject cacheObject)
        {
            cacheObject = null;
            IRestResponse<Dictionary<string, object>> response;
            var fingerprint = _fingerprintService.GetMachineInfo().Fingerprint;

            try
            {
                FlushDns();
                var request = new RestRequest($"/v1/accounts/{KeygenAccountId}/licenses/actions/validate-key", Method.POST);

                request.AddHeader("Content-Type", "application/vnd.api+json");
                request.AddHeader("Accept", "application/vnd.api+json");
                request.AddJsonBody(new
                {
                    meta = new
                    {
                        key = licenseKey,
                        scope = new { fingerprint }
                    }
                });

                response = _client.Execute<Dictionary<string, object>>(request);
                // The signature is checked before the body is used. A response with no headers, as
                // after a network failure, throws from GetResponseParams with a connection
                // message.
                if (!VerifyResponseSignature(response))
                {
                    throw new Exception("Invalid response signature!");
                }

                // An errors member means the API rejected the request. It is thrown with the HTTP
                // status, and the catch below logs and rethrows every exception.
                var errors = response.Data.ContainsKey("errors") ? (JsonArray)response.Data["errors"] : null;

                if (errors != null)
                {
                    throw new Exception(String.Format(
                        "An API error occurred! Status={0} Errors={1}",
                        response.StatusCode,
                        errors));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);       // Handle the exception caught
                throw;
            }

            // Only a response with a parsable license expiry is cached, otherwise cacheObject
            // stays null and any older cache file is kept. The valid flag is not checked, so a
            // dated invalid result is cached too.
            DateTime? licenseExpiry = GetExpiry(response.Data);
            if (licenseExpiry.HasValue)
            {
                cacheObject = SetCache("validate", response, licenseKey, fingerprint, licenseExpiry);
            }

            return response.Data;
        }
        /// <summary>
        /// Maps a response to a result. Missing or mistyped data, meta.code or meta.valid gives
        /// Invalid; valid true gives Active. The codes FINGERPRINT_SCOPE_MISMATCH, NO_MACHINES and
        /// NO_MACHINE give MachineNotRegistered, which ActiveDevice acts on; any other code gives
        /// Invalid.
        /// </summary>
        public LicenseValidationResult ValidateLicenseResponse(Dictionary<string, object> data)
        {
            if (data == null || !data.ContainsKey("data") || data["data"] is not IDictionary<string, object> dataDict)
            {
                return new LicenseValidationResult
                {
                    Status = LicenseStatus.Invalid,
                    Result = "Invalid license data provided. Please provide valid license key."
                };
            }

            string id = dataDict.ContainsKey("id") && dataDict["id"] is string idStr ? idStr : null;
            IDictionary<string, object> meta = data.ContainsKey("meta") && data["meta"] is IDictionary<string, object> metaDict ? metaDict : null;

            if (meta == null || !meta.ContainsKey("code") || !meta.ContainsKey("valid") ||
                meta["code"] is not string code || meta["valid"] is not bool valid)
            {
                return new LicenseValidationResult
                {
                    Status = LicenseStatus.Invalid,
                    Result = "Invalid license metadata. Please ensure the metadata is correctly provided."
                };
            }

            LicenseStatus licenseStatus;
            string resultType;

            if (valid)
            {
                licenseStatus = LicenseStatus.Active;
                resultType = $"The license is currently active. Detail: {meta["detail"]}, Code: {code}";
            }
            else if (code is "FINGERPRINT_SCOPE_MISMATCH" or "NO_MACHINES" or "NO_MACHINE")
            {
                licenseStatus = LicenseStatus.MachineNotRegistered;
                resultType = $"The license is currently inactive. This machine is not registered. Detail: {meta["detail"]}, Code: {code}";
            }
            else
            {
                licenseStatus = LicenseStatus.Invalid;
                resultType = $"{code} license: The license {meta["detail"]}.";
            }

            return new LicenseValidationResult
            {
                Id = id,
                Code = code,
                Status = licenseStatus,
                Result = resultType,
                Expiry = GetExpiry(data)
            };
        }

        /// <summary>
        /// Walks responseData.data.attributes and returns the named attribute when it is a string;
        /// a missing or non-dictionary level, or a non-string value, gives null.
        /// </summary>
        public string GetAttribute(IDictionary<string, object> responseData, string attributeName)
        {
            if (!responseData.ContainsKey("data"))
            {
                return null;
            }

            var data = responseData["data"] as IDictionary<string, object>;
            if (data == null || !data.ContainsKey("attributes"))
            {
                return null;
            }

            var attributes = data["attributes"] as IDictionary<string, object>;
            if (attributes == null || !attributes.ContainsKey(attributeName))
            {
                return null;
            }

            return attributes[attributeName] as string;
        }

        public DateTime? GetExpiry(IDictionary<string, object> responseData)
        {
            var expiry = GetAttribute(responseData, "expiry");
            // TryParse fails on null and gives null; a timestamp ending in Z is converted to local
            // time, which matches the DateTime.Now comparisons in GetLicenseData.
            if (DateTime.TryParse(expiry, out DateTime datetime))
            {
                return datetime;
            }

            return null;
        }

        bool VerifyResponseSignature(IRestResponse response)
        {
            var respParams = GetResponseParams(response);

            return VerifyResponseSignature(
                respParams["target"],
                respParams["date"],
                respParams["digest"],
                respParams["signature"]
            );
        }
        /// <summary>
        /// Rebuilds the exact text the server signed: four newline-separated lines, the last
        /// without a trailing newline. For example, a validate call's first line is
        /// '(request-target): post /v1/accounts/&lt;account&gt;/licenses/actions/validate-key'. The
        /// Base64 signature is then checked with Ed25519 against the hex public key, and any byte
        /// difference fails.
        /// </summary>
        private bool VerifyResponseSignature(string target, string date, string digest, string signature)
        {
            // Construct the signing string from the necessary components
            var signingStr = "(request-target): " + target + "\n";
            signingStr += "host: api.keygen.sh\n";
            signingStr += "date: " + date + "\n";
            signingStr += "digest: " + digest;

            // Decode the signature from base64
            var decodedSignature = Convert.FromBase64String(signature);

            // Convert signing string to bytes
            var signingBytes = Encoding.UTF8.GetBytes(signingStr);

            // Initialize Ed25519 verifier with our hardcoded public key
            var publicKeyData = Hex.DecodeStrict(KeygenPublicKey);
            var publicKeyParams = new Ed25519PublicKeyParameters(publicKeyData, 0);

            var verifier = new Ed25519Signer();

            // Init with the public key
            verifier.Init(false, publicKeyParams);

            // Pass the bytes to the verifier
            verifier.BlockUpdate(signingBytes, 0, signingBytes.Length);

            // Verify the decoded signature
            return verifier.VerifySignature(decodedSignature);
        }

        /// <summary>
        /// Gathers what verification needs: the signature from the Keygen-Signature header, the
        /// Date header, the lowercase method plus request resource as target, and the raw body with
        /// its digest. It throws with RestSharp's error message when there is no response or it has
        /// no headers.
        /// </summary>
        private Dictionary<string, string> GetResponseParams(IRestResponse response)
        {
            if (response == null || !response.Headers.Any())
            {
                throw new Exception("Couldn't access the license server. Please check your Internet or Firewall settings.\n" + response?.ErrorMessage);
            }

            var sigHeaderVal = response.Headers.FirstOrDefault(x => x.Name == "Keygen-Signature")?.Value?.ToString();
            var rawDate = response.Headers.FirstOrDefault(x => x.Name == "Date")?.Value?.ToString();

            var request = response.Request;
            var method = request.Method.ToString().ToLower();
            var path = request.Resource;
            var requestTarget = method + " " + path;
            var sigParams = GetSignatureParams(sigHeaderVal);
            var rawResponseBody = response.RawBytes;

            var digest = GetDigest(rawResponseBody);

            var signature = sigParams["signature"];

            var respParams = new Dictionary<string, string>
                {
                    { "signature", signature },
                    { "body", Encoding.UTF8.GetString(rawResponseBody) },
                    { "target", requestTarget },
                    { "host", "api.keygen.sh" },
                    { "date", rawDate },
                    { "digest", digest }
                };

            return respParams;
        }

        /// <summary>
        /// Splits a comma-separated list of key="value" pairs on each pair's first '=' only, so
        /// Base64 padding stays in the value. Spaces and quotes are trimmed, parts without '=' are
        /// dropped, and a repeated key keeps its last value; for example ' signature="abc=="' gives
        /// abc==.
        /// </summary>
        private Dictionary<string, string> GetSignatureParams(string header)
        {
            var parts = new Dictionary<string, string>();

            foreach (var part in header.Split(','))
            {
                var kv = part.Split(['='], 2);
                if (kv.Length >= 2)
                {
                    var key = kv[0].Trim();
                    var value = String.Join("=", kv.Skip(1)).Trim().Trim('\"');
                    parts[key] = value;
                }
            }

            return parts;
        }

        /// <summary>
        /// Live and cached checks both build the digest here, so their signing strings match.
        /// </summary>
        private string GetDigest(byte[] message)
        {
            using var sha256 = System.Security.Cryptography.SHA256.Create();
            string base64Hash = Convert.ToBase64String(sha256.ComputeHash(message));

            return "sha-256=" + base64Hash;
        }

        /// <summary>
        /// Registers this machine under the license. The key goes in the License authorization
        /// header, and the body sends fingerprint, names, IP and platform with a relationship to
        /// the license id. All returned errors are concatenated into one exception.
        /// </summary>
        public async Task<Document<Machine>> ActivateDevice(string licenseId, string licenseKey)
        {
            var machineInfo = _fingerprintService.GetMachineInfo();
            var request = new RestRequest("/v1/accounts/" + KeygenAccountId + "/machines", Method.POST)
                .AddHeader("Authorization", "License " + licenseKey)
                .AddHeader("Content-Type", "application/vnd.api+json")
                .AddHeader("Accept", "application/vnd.api+json")
                .AddJsonBody(new
                {
                    data = new
                    {
                        type = "machine",
                        attributes = new
                        {
                            fingerprint = machineInfo.Fingerprint,
                            name = machineInfo.Name,
                            hostname = machineInfo.HostName,
                            ip = machineInfo.IpAddress,
                            platform = machineInfo.Platform,
                        },
                        relationships = new
                        {
                            license = new
                            {
                                data = new
                                {
                                    type = "license",
                                    id = licenseId
                                }
                            }
                        }
                    }
                });

            var response = await _client.ExecuteAsync<Document<Machine>>(request);
            if (response.Data.Errors.Count > 0)
            {
                throw new Exception(
                    response.Data.Errors.Aggregate(String.Empty, (current, err) => current +
                    String.Format(
                        "Status={0} Title={1} Detail={2} Code={3}",
                        response.StatusCode,
                        err.Title,
                        err.Detail,
                        err.Code
                    )
                ));
            }
            return response.Data;
        }
        /// <summary>
        /// A null key returns null. When validation says MachineNotRegistered, the machine is
        /// registered with the returned license id and the key is validated again, so the result
        /// and cache reflect the registration.
        /// </summary>
        public async Task<LicenseValidationResult> ActiveDevice(string licenseKey)
        {
            if (licenseKey == null) return null;

            var licenseData = RetrieveLicenseDataFromServer(licenseKey, out var cacheObject);
            LicenseValidationResult res = ValidateLicenseResponse(licenseData);

            if (res != null && res.Status == LicenseStatus.MachineNotRegistered)
            {
                await ActivateDevice(res?.Id, licenseKey);
                licenseData = RetrieveLicenseDataFromServer(licenseKey, out cacheObject);
                res = ValidateLicenseResponse(licenseData);
            }

            return res;
        }
    }

    /// <summary>
    /// JSON shape of the encrypted cache file. Data holds the signed response parts and body, and
    /// Fingerprint the machine it was fetched for. Expiry is the ten-hour deadline and MainExpiry
    /// the license expiry, null when unknown.
    /// </summary>
    public class CacheObject
    {
        public Dictionary<string, string> Data { get; set; }
        public string Key { get; set; }
        public string Fingerprint { get; set; }
        public DateTime? MainExpiry { get; set; }
        public DateTime Expiry { get; set; }
    }
}
