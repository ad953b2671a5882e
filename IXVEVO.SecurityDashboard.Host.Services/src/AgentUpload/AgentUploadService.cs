/*
 * Uploads log bundles by writing each one as JSON into a registry value under the upload-request
 * key, named by the bundle id. It then polls the status key for every bundle until each one
 * reaches a final status. The status JSON holds integer "status" and "reason" fields. When the
 * list is empty, the success, failure and too-big flags are folded into one UploadOutcome and
 * published as AgentUploadFinishedMessage.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using IXVEVO.Honeycomb.Sdk.Win10.Logging;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Sdk.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;

namespace IXVEVO.SecurityDashboard.Host.Services.AgentUpload
{
    public class AgentUploadService : IAgentUpload
    {
        private readonly IRegistryService _registryService;
        private readonly IMessageQueue _messageQueue;
        private readonly ILogger _logger;

        public AgentUploadService(IRegistryService registryService, IMessageQueue messageQueue, ILogger logger)
        {
            _registryService = registryService;
            _messageQueue = messageQueue;
            _logger = logger;
        }

        /// <summary>
        /// Serialization follows LogBundle's JsonPropertyName attributes, and Id is ignored, so the
        /// id appears only as the registry value name.
        /// </summary>
        private async Task UploadBundle(LogBundle bundle)
        {
            string log = JsonSerializer.Serialize(bundle);
            await _registryService.SetStringAsync(KeyPath.LogUploadRequest1, bundle.Id, log).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns int.MinValue on unparseable JSON, a missing property or a non-integer value. For
        /// example, reading "reason" from {"status":2} throws KeyNotFoundException and yields
        /// int.MinValue.
        /// </summary>
        private int GetUploadProgressValue(string uploadProgressJson, string valueName)
        {
            try
            {
                using JsonDocument document = JsonDocument.Parse(uploadProgressJson, default);
                JsonElement root = document.RootElement;
                JsonElement value = root.GetProperty(valueName);
                return value.GetInt32();
            }
            catch (Exception ex) when (ex is JsonException || ex is KeyNotFoundException || ex is InvalidOperationException || ex is FormatException)
            {
                _logger.Error("Unable to parse json " + uploadProgressJson);
                _logger.Error(ex);
                return int.MinValue;
            }
        }

        /// <summary>
        /// The caller's list is mutated: each bundle is removed once it reaches a final status, so
        /// the list is empty when the method returns normally.
        /// </summary>
        public async Task UploadLogs(List<LogBundle> bundles)
        {
            if (bundles == null) throw new ArgumentNullException(nameof(bundles));
            if (bundles.Count == 0)
            {
                return;
            }

            // The list is non-empty here and every removal below sets a flag, so one of the
            // branches after the loop always replaces this default.
            UploadOutcome uploadOutcome = UploadOutcome.Default;

            // Every request is written before any status is polled.
            foreach (var bundle in bundles)
            {
                await UploadBundle(bundle).ConfigureAwait(false);
            }

            bool atLeastOneSucceeded = false;
            bool atLeastOneFailed = false;
            bool atLeastOneTooBig = false;

            do
            {
                // Iterating a ToArray snapshot lets Remove run inside the loop without
                // invalidating the enumerator.
                foreach (var bundle in bundles.ToArray())
                {
                    // If the value is missing or the read throws RegistryServiceException, this
                    // stays empty and the bundle is polled again on the next pass.
                    string uploadProgress = "";

                    try
                    {
                        uploadProgress = await _registryService.GetStringAsync(KeyPath.LogUploadStatus1, bundle.Id).ConfigureAwait(false);
                    }
                    catch (RegistryServiceException)
                    {
                    }

                    if (!string.IsNullOrEmpty(uploadProgress))
                    {
                        switch (GetUploadProgressValue(uploadProgress, "status"))
                        {
                            // Status 3 or an unparseable status breaks out to the failure handling
                            // below. Status 2 is a success. Any other value means not finished
                            // yet, so the bundle stays in the list.
                            case 3:
                            case int.MinValue:
                                break;
                            case 2:
                                atLeastOneSucceeded = true;
                                bundles.Remove(bundle);
                                continue;
                            default:
                                continue;
                        }

                        atLeastOneFailed = true;

                        // Only reason 3 marks the bundle as too big. Any other reason, including
                        // int.MinValue, still counts as a plain failure.
                        int reason = GetUploadProgressValue(uploadProgress, "reason");

                        switch (reason)
                        {
                            case 3:
                                atLeastOneTooBig = true;
                                break;
                        }

                        bundles.Remove(bundle);
                    }
                }
            }
            while (bundles.Count != 0);

            // Too big takes precedence: one success plus one reason-3 failure gives FileTooBig
            // rather than PartialSuccess.
            if (atLeastOneTooBig)
            {
                uploadOutcome = UploadOutcome.FileTooBig;
            }
            else if (atLeastOneSucceeded && atLeastOneFailed)
            {
                uploadOutcome = UploadOutcome.PartialSuccess;
            }
            else if (atLeastOneSucceeded && !atLeastOneFailed)
            {
                uploadOutcome = UploadOutcome.Success;
            }
            else if (!atLeastOneSucceeded && atLeastOneFailed)
            {
                uploadOutcome = UploadOutcome.Failure;
            }

            _messageQueue.Publish(new AgentUploadFinishedMessage
            {
                Outcome = uploadOutcome
            });
        }
    }
}
