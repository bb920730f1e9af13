namespace Licensing2 {
    #region DataClient

    /// <summary>
    /// License provider
    /// </summary>
    internal partial class DataClient : System.ComponentModel.LicenseProvider {
        #region ActivationClient

        internal partial class ActivationClient : System.Web.Services.Protocols.SoapHttpClientProtocol {

            [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Activate", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
            [return: System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")]
            public byte[] Activate([System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")] byte[] license) {
                object[] results = this.Invoke("Activate", new object[] {
                        license});
                return ((byte[])(results[0]));
            }

            public System.IAsyncResult BeginActivate(byte[] license, System.AsyncCallback callback, object asyncState) {
                return this.BeginInvoke("Activate", new object[] {
                        license}, callback, asyncState);
            }

            public byte[] EndActivate(System.IAsyncResult asyncResult) {
                object[] results = this.EndInvoke(asyncResult);
                return ((byte[])(results[0]));
            }

            public void ActivateAsync(byte[] license) {
                this.ActivateAsync(license, null);
            }

            public void ActivateAsync(byte[] license, object userState) {
                if ((this.activateCallback == null)) {
                    this.activateCallback = new System.Threading.SendOrPostCallback(this.OnActivateCompleted);
                }
                this.InvokeAsync("Activate", new object[] {
                        license}, this.activateCallback, userState);
            }

            private void OnActivateCompleted(object arg) {
                if ((this.activateCompleted != null)) {
                    System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                    this.activateCompleted(this, new ActivateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
                }
            }

            public void CancelActivate(object userState) {
                this.CancelAsync(userState);
            }
        }

        #endregion ActivationClient

        #region ActivateCompletedEventArgs

        [System.Diagnostics.DebuggerStepThrough()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        internal class ActivateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
            private object[] results;

            internal ActivateCompletedEventArgs(object[] results, System.Exception error, bool cancelled, object userState) :
                base(error, cancelled, userState) {
                this.results = results;
            }

            public byte[] Result() {
                this.RaiseExceptionIfNecessary();
                return ((byte[])(this.results[0]));
            }
        }
        #endregion ActivateCompletedEventArgs

        #region BackgroundChecker

        private class BackgroundChecker {
            internal static System.Threading.Timer refreshTimer;

            private static bool initialized;

            private static object syncRoot;

            internal static void InitializeOnce(object state) {
                lock (syncRoot) {
                    if (!initialized) {
                        if (DataClient.exitHandled) {
                            initialized = true;
                            DataClient.RefreshLicense(true);
                            DisposeTimer();
                        }
                    }
                }
            }

            public static void DisposeTimer() {
                if ((refreshTimer != null)) {
                    refreshTimer.Dispose();
                }
                refreshTimer = null;
            }

            public BackgroundChecker() {
            }

            static BackgroundChecker() {
                initialized = false;
                syncRoot = new object();
            }
        }

        #endregion BackgroundChecker

        #region LicenseValidator2

        private class LicenseValidator2 {
            internal static DataClient.LicenseValidator2 Instance;

            internal System.Threading.Timer expiryTimer;

            private ulong issuedTicks;

            private byte[] payload;

            private int maxAgeSeconds;

            private string serverUrl;

            private System.DateTime lastVerified;

            private System.Guid licenseId;

            private int productCode;

            private DataClient.ActivationOptions info;

            internal static void ApplyLicenseInfo(DataClient.ActivationOptions options) {
                if (options.dzf) {
                    string message = options.dzq;
                    if (options.dyu) {
                        if (DataClient.dqo) {
                            DataClient.ExpiryWatcher.BEBDCJMMPKGAKMJAIAFBDIIGOGBLPNKAMEFM = new System.Threading.Timer(new System.Threading.TimerCallback(new DataClient.ExpiryWatcher().HMJGPJHLLJCKCECKGOENGFHCKEOGNMJHKMCG), null, DataClient.dqp, 30000);
                        }
                        try {
                            DataClient.dsy(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
                        }
                        catch {
                        }
                    }
                    DataClient.ShowMessage(message);
                }
                if (options.dyu) {
                    try {
                        DataClient.dtb(DataClient.dtc(), 1);
                    }
                    catch {
                    }
                }
            }

            public LicenseValidator2(ulong issuedTicks, byte[] payload, System.Guid licenseId, int maxAgeSeconds, string serverUrl, int productCode, DataClient.ActivationOptions info) {
                this.issuedTicks = issuedTicks;
                this.payload = payload;
                this.licenseId = licenseId;
                this.maxAgeSeconds = maxAgeSeconds;
                this.serverUrl = serverUrl;
                this.productCode = productCode;
                this.info = info;
                this.lastVerified = System.DateTime.Now;
            }

            public void DisposeTimer() {
                if ((this.expiryTimer != null)) {
                    this.expiryTimer.Dispose();
                }
                Instance = null;
            }

            internal void CheckExpiry(object state) {
                if ((System.DateTime.Now - this.lastVerified).TotalSeconds > this.maxAgeSeconds) {

                    if (App.Core.LicenseGuard.GetCurrentLicense().GetStatus() == Cryptography.KeyLocation.HDD) {
                        App.Core.LicenseGuard.GetCurrentLicense().SetCachedRecord(App.Core.LicenseStatus.Expired);
                    }
                    if (App.Core.LicenseGuard.GetCurrentLicense().GetStatus() == Cryptography.KeyLocation.ExternalAssembly) {
                        App.Core.LicenseGuard.GetCurrentLicense().SetPendingRecord(App.Core.LicenseStatus.Expired);
                    }

                    this.DisposeTimer();
                    App.Core.LicenseGuard.ScheduleValidation();
                    DataClient.LicenseValidator2.ApplyLicenseInfo(this.info);
                    return;
                }
                try {
                    byte[] ticksBytes = System.BitConverter.GetBytes(this.issuedTicks);
                    byte[] nonce = new byte[8];
                    using (System.Security.Cryptography.RandomNumberGenerator random = System.Security.Cryptography.RandomNumberGenerator.Create()) {
                        random.GetBytes(nonce);
                    }
                    byte[] request = new byte[33 + this.payload.Length];
                    request[0] = 1;
                    System.Array.Copy(ticksBytes, 0, request, 1, 8);
                    System.Array.Copy(nonce, 0, request, 9, 8);
                    System.Array.Copy(this.licenseId.ToByteArray(), 0, request, 17, 16);
                    System.Array.Copy(this.payload, 0, request, 33, this.payload.Length);
                    DataClient.PayloadEncryptor encryptor = new DataClient.PayloadEncryptor(this.serverUrl);
                    byte[] response = encryptor.eaj(request);
                    if (response != null && response.Length >= 8) {
                        byte[] decrypted = new byte[0];
                        System.Security.Cryptography.SymmetricAlgorithm algorithm = Localization.StringTable.dnn();
                        algorithm.Mode = System.Security.Cryptography.CipherMode.CBC;
                        System.Security.Cryptography.ICryptoTransform decryptor = algorithm.CreateDecryptor(DataClient.EncryptionKey, DataClient.EncryptionIv);
                        System.IO.MemoryStream output = new System.IO.MemoryStream();
                        System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(output, decryptor, System.Security.Cryptography.CryptoStreamMode.Write);
                        cryptoStream.Write(response, 0, response.Length);
                        cryptoStream.FlushFinalBlock();
                        decrypted = output.ToArray();
                        output.Close();
                        cryptoStream.Close();
                        if (decrypted != null && decrypted.Length == 8) {
                            if (DataClient.BytesMatch(decrypted, nonce, 0, 0, 8)) {
                                this.lastVerified = System.DateTime.Now;
                            }
                        }
                    }
                }
                catch {
                }
            }
        }

        #endregion LicenseValidator2

        #region ServiceLicenseChecker

        private class ServiceLicenseChecker {
            internal static DataClient.ServiceLicenseChecker Instance;

            internal System.Threading.Timer verifyTimer;

            private ulong issuedTicks;

            private byte[] payload;

            private int maxAgeSeconds;

            private string serverUrl;

            private System.DateTime lastVerified;

            private System.Guid licenseId;

            private int productCode;

            /// <summary>
            /// daemon service proxy
            /// </summary>
            private ICipherService serviceChannel;

            private DataClient.ActivationOptions info;

            private System.ServiceModel.ChannelFactory<ICipherService> channelFactory;

            private bool isOpeningChannel;

            private static void ApplyLicenseInfo(DataClient.ActivationOptions options) {
                DataClient.LicenseValidator2.ApplyLicenseInfo(options);
            }

            public ServiceLicenseChecker(ulong issuedTicks, byte[] payload, System.Guid licenseId, int maxAgeSeconds, string serverUrl, int productCode, DataClient.ActivationOptions info, ICipherService serviceChannel, System.ServiceModel.ChannelFactory<ICipherService> channelFactory) {
                this.issuedTicks = issuedTicks;
                this.payload = payload;
                this.licenseId = licenseId;
                this.maxAgeSeconds = maxAgeSeconds;
                this.serverUrl = serverUrl;
                this.productCode = productCode;
                this.info = info;
                this.serviceChannel = serviceChannel;
                this.lastVerified = System.DateTime.Now;
                this.channelFactory = channelFactory;
            }

            public void DisposeTimer() {
                if ((this.verifyTimer != null)) {
                    this.verifyTimer.Dispose();
                }
                Instance = null;
            }

            internal void CloseChannel() {
                System.ServiceModel.Channels.IChannel channel = null;
                try {
                    try {
                        if ((this.serviceChannel != null)) {
                            channel = ((System.ServiceModel.Channels.IChannel)(this.serviceChannel));
                            if ((channel.State != System.ServiceModel.CommunicationState.Faulted)) {
                                channel.Close();
                            }
                            else {
                                channel.Abort();
                            }
                        }
                    }
                    catch (System.ServiceModel.CommunicationException) {
                        if ((channel != null)) {
                            channel.Abort();
                        }
                    }
                    catch (System.TimeoutException) {
                        if ((channel != null)) {
                            channel.Abort();
                        }
                    }
                    catch (System.Exception) {
                        if ((channel != null)) {
                            channel.Abort();
                        }
                    }
                }
                finally {
                    this.serviceChannel = null;
                }
            }

            internal void OpenChannel() {
                this.isOpeningChannel = true;
                try {
                    this.serviceChannel = this.channelFactory.CreateChannel();
                }
                catch {
                }
                this.isOpeningChannel = false;
            }

            internal void CheckLicense(object state) {
                if ((System.DateTime.Now - this.lastVerified).TotalSeconds > this.maxAgeSeconds) {
                    if (App.Core.LicenseGuard.GetCurrentLicense().GetStatus() == Cryptography.KeyLocation.HDD) {
                        App.Core.LicenseGuard.GetCurrentLicense().SetCachedRecord(App.Core.LicenseStatus.Expired);
                    }
                    if (App.Core.LicenseGuard.GetCurrentLicense().GetStatus() == Cryptography.KeyLocation.ExternalAssembly) {
                        App.Core.LicenseGuard.GetCurrentLicense().SetPendingRecord(App.Core.LicenseStatus.Expired);
                    }
                    this.DisposeTimer();
                    App.Core.LicenseGuard.ScheduleValidation();
                    DataClient.ServiceLicenseChecker.ApplyLicenseInfo(this.info);
                    return;
                }
                if (this.isOpeningChannel) {
                    return;
                }
                if ((this.serviceChannel == null)) {
                    this.OpenChannel();
                }
                if ((this.serviceChannel == null)) {
                    return;
                }
                try {
                    byte[] ticksBytes = System.BitConverter.GetBytes(this.issuedTicks);
                    byte[] nonce = new byte[8];
                    using (System.Security.Cryptography.RandomNumberGenerator random = System.Security.Cryptography.RandomNumberGenerator.Create()) {
                        random.GetBytes(nonce);
                    }
                    byte[] request = new byte[33 + this.payload.Length];
                    if (state is bool && ((bool)(state))) {
                        request[0] = 2;
                    }
                    else {
                        request[0] = 1;
                    }
                    System.Array.Copy(ticksBytes, 0, request, 1, 8);
                    System.Array.Copy(nonce, 0, request, 9, 8);
                    System.Array.Copy(this.licenseId.ToByteArray(), 0, request, 17, 16);
                    System.Array.Copy(this.payload, 0, request, 33, this.payload.Length);
                    byte[] response = this.serviceChannel.TransformBytes(request);

                    if (response != null && response.Length >= 8) {
                        byte[] signedData = response;
                        if (DataClient.ActivationOptions.IsValidResponse(signedData)) {
                            System.IO.MemoryStream stream = new System.IO.MemoryStream(signedData);
                            System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
                            stream.Position = 0;
                            byte[] signature = reader.ReadBytes(reader.ReadInt32());
                            byte[] content = reader.ReadBytes((int)(stream.Length - 4 - signature.Length));
                            reader.Close();
                            if (DataClient.BytesMatch(nonce, content, 0, 0, 8) && DataClient.BytesMatch(this.licenseId.ToByteArray(), content, 0, 8, 16)) {
                                this.lastVerified = System.DateTime.Now;
                            }
                        }
                    }
                }
                catch {
                    try {
                        this.CloseChannel();
                        this.OpenChannel();
                    }
                    catch {
                    }
                }
            }
        }

        #endregion ServiceLicenseChecker

        #region TrialCounters

        private class TrialCounters {
            internal int successCount;

            internal int failureCount;

            public TrialCounters() {
            }
        }

        #endregion TrialCounters

        private partial class AssemblyWatcher {
            internal static DataClient.AssemblyWatcher Instance;

            internal System.Threading.Timer checkTimer;

            internal DataClient.TrialCounters counters;

            private bool isChecking;

            private DataClient.ActivationOptions licenseInfo;

            private System.Reflection.Assembly hostAssembly;

            public AssemblyWatcher(DataClient.ActivationOptions licenseInfo, System.Reflection.Assembly hostAssembly) {
                this.hostAssembly = hostAssembly;
                this.licenseInfo = licenseInfo;
            }
        }
    }
    #endregion DataClient
}
