/*
 * Manages a Socket.IO client to the web service named in the general settings, authenticating with
 * a token passed in the query string. Connect gets a token through AuthorizationManager. It builds
 * a new client only when none exists or the current one is neither opening nor open.
 * ConnectToSocket attaches connect, disconnect and subclass handlers before connecting. A host or
 * port change in the settings tears the client down and reconnects. ConnectAsyncForTesting builds
 * a bare client and reports the result after a fixed wait.
 */
using Rallano.IDS.SettingsManagement;
using Rallano.IDS.ViewModels.Shared;
using SocketIOSharp.Client;
using SocketIOSharp.Common;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Rallano.IDS.ConnectionManagement.Socket
{
    public abstract class SocketConnection
    {
        private readonly GeneralSettingsBase _generalSettings;
        public event EventHandler Disconnected;
        public event EventHandler ConnectionEstablished;
        public event EventHandler ErrorOccured;
        protected SocketIOClient _client;
        protected string _socketHost;
        protected ushort _socketPort;
        protected string _baseUrl;
        protected string _token;
        public SocketConnection(GeneralSettingsBase generalSettings)
        {
            _generalSettings = generalSettings;
            _generalSettings.SettingsChanged += SettingsChanged;
            _socketHost = _generalSettings.WebServiceHost;
            // The port is narrowed to ushort without a check, so for example 70000 becomes 4464.
            _socketPort = (ushort)_generalSettings.WebServicePort;
            _baseUrl = $"http://{_generalSettings.WebServiceHost}:{_generalSettings.WebServicePort}/";
        }

        private void SettingsChanged(object sender, EventArgs e)
        {
            // Only a host or port change reconnects; other settings changes leave the client
            // alone.
            if (_socketHost != _generalSettings.WebServiceHost || _socketPort != (ushort)_generalSettings.WebServicePort)
            {
                _socketHost = _generalSettings.WebServiceHost;
                _socketPort = (ushort)_generalSettings.WebServicePort;
                _baseUrl = $"http://{_generalSettings.WebServiceHost}:{_generalSettings.WebServicePort}/";
                
                Disconnect();
                Connect();
            }           
        }

        public void Disconnect()
        {
            if (_client != null)
            {
                // _client is cleared before Close so that anything checking _client during
                // shutdown sees no client.
                SocketIOClient toBeDestroyedClient = _client;
                _client = null;
                toBeDestroyedClient.Close();
                toBeDestroyedClient.Dispose();
            }

        }

        public void Connect()
        {
            // Lazy means an AuthorizationManager is created only on the paths that need a token;
            // an opening or open client causes no token request.
            Lazy<AuthorizationManager> authorizationManager = new Lazy<AuthorizationManager>(()
                => new AuthorizationManager(UserTypeEnum.User, _baseUrl));
            if (_client != null)
            {
                if (_client.ReadyState != EngineIOSharp.Common.Enum.EngineIOReadyState.OPENING
                            && _client.ReadyState != EngineIOSharp.Common.Enum.EngineIOReadyState.OPEN)
                {
                    _token = authorizationManager.Value.GetToken();

                    // Without a token no connection is attempted and no error is raised. The
                    // closing or closed client is released before a new one replaces it.
                    if (!string.IsNullOrEmpty(_token))
                    {
                        Disconnect();
                        ConnectToSocket();
                    }
                }
            }
            else
            {
                // With no client yet, a token is fetched. An empty token leaves _client null, so a
                // later Connect tries again.
                _token = authorizationManager.Value.GetToken();

                if (!string.IsNullOrEmpty(_token))
                {
                    ConnectToSocket();
                }
            }
        }

        public void ConnectAsyncForTesting()
        {
            System.Threading.Tasks.Task.Run(() => {
                try
                {
                    var connected = false;
                    // Uses the token stored by the last Connect; no new token is fetched here, and
                    // it is null if Connect never ran.
                    Dictionary<string, string> query = new Dictionary<string, string>() { { "token", _token } };
                    var options = new SocketIOClientOption(EngineIOSharp.Common.Enum.EngineIOScheme.http,
                            _socketHost, _socketPort, query: query);
                    // Closes any earlier instance before replacing _client; the next Disconnect
                    // closes the test client.
                    Disconnect();
                    // The test client gets no disconnect handler and no subclass handlers, so it
                    // raises ConnectionEstablished and nothing else.
                    _client = new SocketIOClient(options);
                    _client.On(SocketIOEvent.CONNECTION, () => {
                        connected = true;
                        ConnectionEstablished?.Invoke(this, EventArgs.Empty);
                    });
                    _client.Connect();
                    // Success is judged after a fixed 4 s wait. A connection made later still
                    // raises ConnectionEstablished, but ErrorOccured has already fired.
                    Thread.Sleep(4000);
                    if (!connected)
                        ErrorOccured?.Invoke(new Exception("Cannot connect to socket"), EventArgs.Empty);
                }
                catch (Exception exception)
                {
                    ErrorOccured?.Invoke(exception, EventArgs.Empty);
                }
            });
        }

        protected abstract void InitConnections();

        private void ConnectToSocket()
        {
            try
            {
                Dictionary<string, string> query = new Dictionary<string, string>() { { "token", _token } };
                var options = new SocketIOClientOption(EngineIOSharp.Common.Enum.EngineIOScheme.http,
                        _socketHost, _socketPort, query: query);
                _client = new SocketIOClient(options);
                _client.On(SocketIOEvent.CONNECTION, () => {
                    ConnectionEstablished?.Invoke(this, EventArgs.Empty);
                });
                _client.On(SocketIOEvent.DISCONNECT, () => {
                    Disconnected?.Invoke(this, EventArgs.Empty);
                });
                // Subclass handlers are registered after _client is assigned and before Connect,
                // so events arriving right after connecting are not missed.
                InitConnections();
                _client.Connect();
            }
            catch (Exception exception)
            {
                // Failures while building or connecting are reported with the exception as the
                // sender rather than thrown to the caller.
                ErrorOccured?.Invoke(exception, EventArgs.Empty);
            }
        }
    }
}
