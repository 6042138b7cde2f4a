/*
 * Runs the hub's protocol engine on top of an AsyncServer, whose connect, data and disconnect
 * events drive everything here. Each socket token is mapped to a UserEntity that also lives in
 * Clients, keyed by Sid. Received bytes are decoded as UTF-8 and parsed into ProtocolMessages,
 * then flood-checked and sent by command name through the handler table that Init fills.
 * Subscribers to OnMessageRecieved or the per-command events may claim a message first. A user
 * moves from Protocol (SUP accepted) to Identify (INF with ID/PD checked), then either straight to
 * Normal or, when its nick is found in the users repository, through Verify, where a salted PAS
 * answer must match. The lock that Clients exposes guards both Clients and the token map.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Ninject;
using NLog;
using ZeroHub.Engine.Logic.Protocol;
using ZeroHub.Engine.Logic.Protocol.Exceptions;
using ZeroHub.Engine.Network;
using ZeroHub.Engine.Network.Events;
using ZeroHub.Engine.Logic.Commands;
using ZeroHub.Engine.Logic.Entities;
using ZeroHub.Engine.Logic.Protocol.Messages;
using ZeroHub.Engine.Persistant;
using ZeroHub.Engine.Utilities;
using Base32 = ZeroHub.Engine.Utilities.Base32;

namespace ZeroHub.Engine.Logic
{
    internal class ADCHubEngine : IHubEngine
    {
        private readonly IEngineConfiguration _engineConfiguration;
        private readonly IPersistanceManager _persistanceManager;
        private readonly AsyncServer _asyncServer;
        /// <summary>
        /// Maps the token that the server passes with every event back to its UserEntity. Entries
        /// are added in OnClientConnected and removed only in OnClientDisconnected, so a user whom
        /// DisconnectUser already took out of Clients is still found here until its socket event
        /// arrives. Reads and writes go through the Clients lock.
        /// </summary>
        private readonly IDictionary<SocketUserToken, UserEntity> _tokenToEntity = new Dictionary<SocketUserToken, UserEntity>();
        /// <summary>
        /// Built from the engine configuration and consulted at four points: on each new
        /// connection, on every parsed message, and again inside the SUP, INF and MSG handlers.
        /// </summary>
        private readonly FloodProtector _floodProtector;
        /// <summary>
        /// Command name to handler, filled in Init. A handler returns false to make
        /// OnClientDataRecieved skip the remaining messages of the same received chunk.
        /// </summary>
        private readonly MessageHandlersDictionary _protocolMessageHandlers;
        /// <summary>
        /// Salt generated by AuthorizeUser when GPA is sent, and read back by ProcessPASMessage to
        /// rebuild the expected password hash for the same user.
        /// </summary>
        private readonly IDictionary<UserEntity, byte[]> _usersPasswordSalts = new Dictionary<UserEntity, byte[]>();

        /// <summary>
        /// General network logger. _protocolLogger below records each parsed message and handler
        /// exceptions separately.
        /// </summary>
        private readonly Logger _logger = LogManager.GetLogger("Network.Hub");
        readonly Logger _protocolLogger = LogManager.GetLogger("Network.Hub.Protocol");

        public event HubNetworkEventHandler OnConnected;

        public event HubNetworkEventHandler OnDisconnected;

        public event EventHandler<ProtocolMessageEventArgs> OnMessageRecieved;

        public event EventHandler<ProtocolMessageEventArgs> OnSUPMessageRecieved;

        public event EventHandler<ProtocolMessageEventArgs> OnSUPMessageProcessed;

        public event EventHandler<ProtocolMessageEventArgs> OnINFMessageRecieved;

        public event EventHandler<ProtocolMessageEventArgs> OnINFMessageProcessed;

        public event EventHandler<ProtocolMessageEventArgs> OnMSGMessageRecieved;

        /// <summary>
        /// Raised when a user reaches Normal, from both the plain INF path and the PAS path. The
        /// constructor always subscribes a greeting, so the event is never null when invoked.
        /// </summary>
        public event HubCausedEventHandler OnUserJoinedHub;

        public IEntitiesDictionary Clients { get; private set; }
        public UserCommandsManager UserCommands { get; private set; }

        public DateTime StartTime { get; private set; }
        
        /// <summary>
        /// Time since Start formatted by TimeSpan.ToString. For example, 1 day and 2 hours gives
        /// "1.02:00:00" plus any fractional seconds. Before Start, StartTime is DateTime.MinValue,
        /// so the value is the whole elapsed calendar span.
        /// </summary>
        public string Uptime
        {
            get { return (DateTime.Now - StartTime).ToString(); }
        }

        /// <summary>
        /// Copies debug and maximum command length into ProtocolMessage's static settings, which
        /// apply to every ProtocolMessage in the process. It then creates the server with the
        /// configured network settings and client limit and wires its three events to this engine.
        /// The handler table is created empty here; Init fills it.
        /// </summary>
        [Inject]
        public ADCHubEngine(IEngineConfiguration config, IEntitiesDictionary entitiesDictionary, IPersistanceManager persistanceManager)
        {
            _engineConfiguration = config;
            _persistanceManager = persistanceManager;

            ProtocolMessage.IsDebugging = config.Debug;
            ProtocolMessage.MaxCommandLength = config.MaxCommandLength;
            Clients = entitiesDictionary;
            _asyncServer = new AsyncServer(config.Network, config.MaxClients);
            _asyncServer.OnClientConnected += OnClientConnected;
            _asyncServer.OnClientDisconnected += OnClientDisconnected;
            _asyncServer.OnDataReceived += OnClientDataRecieved;
            _protocolMessageHandlers = new MessageHandlersDictionary();
            _floodProtector = new FloodProtector(config);
            
            UserCommands = new UserCommandsManager(this);

            // Greeting sent only to the joining entity, built as a broadcast MSG whose source sid
            // is the bot's, with the entity's NI field in the text.
            OnUserJoinedHub += entity =>
            {
                var msg = new ProtocolMessage(ProtocolMessageType.Broadcast, "MSG", Bot.Sid);
                msg.AddField(String.Format("HEllo {0} at ZeroHub!", entity["NI"]));
                entity.SendMessage(msg);
            };
        }

        /// <summary>
        /// Must run before Start, so that handlers, Hub and Bot exist before any data arrives. CTM,
        /// RCM, NAT and RNT all share ProcessReturnMessage, which only forwards to the target sid.
        /// </summary>
        public void Init()
        {

            _protocolMessageHandlers.Add("SUP", ProcessSUPMessage);
            _protocolMessageHandlers.Add("INF", ProcessINFMessage);
            _protocolMessageHandlers.Add("MSG", ProcessMSGMessage);
            _protocolMessageHandlers.Add("SCH", ProcessSCHMessage);
            _protocolMessageHandlers.Add("RES", ProcessRESMessage);
            _protocolMessageHandlers.Add("CTM", ProcessReturnMessage);
            _protocolMessageHandlers.Add("RCM", ProcessReturnMessage);
            _protocolMessageHandlers.Add("PAS", ProcessPASMessage);
            _protocolMessageHandlers.Add("NAT", ProcessReturnMessage);
            _protocolMessageHandlers.Add("RNT", ProcessReturnMessage);

            // The hub entity takes Sid 0 and is not added to Clients; the bot takes Sid 1 and is
            // added, so it is listed like any other entity.
            Hub = new HubEntitiy(new Sid(0));
            Bot = new ZeroBot(this, new Sid(1));
            Clients.Add(Bot.Sid, Bot);
        }

        public void Start()
        {
            // StartTime is stamped after the server starts, so Uptime measures from the moment it
            // is listening.
            _asyncServer.Start();
            StartTime = DateTime.Now;
        }

        public void Stop()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The received chunk is decoded as a whole and can hold several messages, which are
        /// processed in order. An exception from one message is logged and the loop moves on to the
        /// next, while a false return stops the rest of the chunk. Only exceptions from Parse or
        /// from enumerating its result reach the outer catches, because the inner catch takes every
        /// exception raised while processing a single message.
        /// </summary>
        public void OnClientDataRecieved(object sender, DataReceivedSocketEventArgs eventArgs)
        {
            Clients.EnterReadLock();
            // The token was added in OnClientConnected, so it is present for any socket that has
            // connected.
            UserEntity clientEntity = _tokenToEntity[eventArgs.UserToken];
            Clients.ExitReadLock();

            string str = Encoding.UTF8.GetString(eventArgs.Data);
            _logger.Info("Got data from {0} => ({1})", clientEntity, str);

            try
            {
                var messages = ProtocolMessage.Parse(str);

                foreach (var message in messages)
                {
                    _protocolLogger.Info("{0}: {1}", clientEntity, message);

                    try
                    {

                        // For example, a SUP lacking BASE disconnects the user and returns false,
                        // so any INF sent in the same chunk is not processed.
                        if (!ProcessMessage(clientEntity, message))
                        {
                            _logger.Error("Processing of message {0} from {1} returned FALSE. Skipping other messages.", message, clientEntity);
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        _protocolLogger.ErrorException("Problem while processing message", ex);
                    }
                }
            }
            catch (RawMessageParsingException ex)
            {
                _logger.FatalException("Problem while processing raw message", ex);
            }
            catch (StopMessageProcessingException ex)
            {
                _logger.FatalException("Got STOP while processing messages", ex);
            }

        }

        /// <summary>
        /// Accepts SUP only in the Protocol or Normal state and returns false otherwise. For
        /// example, a SUP in Identify or Verify is refused.
        /// </summary>
        private bool _verifySUPMessage(UserEntity user, ProtocolMessage message)
        {
            // handle stage 2; send Hub supprts to client
            if (user.State == ProtocolState.Protocol || user.State == ProtocolState.Normal)
            {
                foreach (var kvp in message.Fields)
                {
                    // Key plus value must reach 6 characters. A field with key "AD" and value
                    // "BASE" gives 2+4=6 and passes, while "AD" with "BAS" gives 5 and throws.
                    if ((kvp.Key.Length + kvp.Value.Length) < 6) // SUPports at least 4 bytes and spaces between
                    {
                        throw new ProtocolMessageVerificationException(user, message);
                    }
                }

                return true;
            }

            return false;

        }

        /// <summary>
        /// Always returns true; ProcessMSGMessage still branches on it.
        /// </summary>
        private bool _verifyMSGMessage(UserEntity user, ProtocolMessage message)
        {
            return true;
        }

        /// <summary>
        /// The flood check runs before any entity is created, so a refused connection never appears
        /// in Clients or the token map. Its exception propagates into the server's event
        /// invocation.
        /// </summary>
        public void OnClientConnected(object sender, AsyncSocketEventArgs eventArgs)
        {
            if (_floodProtector.IsConnectionsFlood(eventArgs))
            {
                throw new RawFloodException(this, eventArgs.UserToken);
            }

            var userEntity = new UserEntity(new Sid(), eventArgs.UserToken);

            // Both maps are updated under one write lock, so a data handler can never find the
            // token without its entity in Clients.
            Clients.EnterWriteLock();
            Clients.Add(userEntity.Sid, userEntity);
            _tokenToEntity.Add(eventArgs.UserToken, userEntity);
            Clients.ExitWriteLock();
            _logger.Info("Handled new ({0}) connection. Total connections {1}", userEntity, Clients.Count);

            // Raised after the lock is released, so subscribers do not run while holding it.
            if (OnConnected != null)
            {
                OnConnected(new ClientEndPoint(userEntity.Sid, eventArgs.UserToken.RemoteEndPoint));
            }
        }

        /// <summary>
        /// The upgradeable read lock allows the ContainsKey check and then the nested write locks,
        /// taken by DisconnectUser and by the token removal below. The finally releases only the
        /// upgradeable lock. DisconnectUser gets a null message here because the socket is already
        /// gone.
        /// </summary>
        public void OnClientDisconnected(object sender, AsyncSocketEventArgs eventArgs)
        {
            try
            {
                Clients.EnterUpgradeableReadLock();
                UserEntity user = _tokenToEntity[eventArgs.UserToken];
                _logger.Info("Processed user {0} disconnection.", user);
                // A user whom the hub dropped itself has already left Clients.
                if (Clients.ContainsKey(user.Sid))
                {
                    DisconnectUser(user, null);
                }
                // Other clients' data handlers read the map under the read lock.
                Clients.EnterWriteLock();
                _tokenToEntity.Remove(eventArgs.UserToken);
                Clients.ExitWriteLock();

                if (OnDisconnected != null)
                {
                    OnDisconnected(new ClientEndPoint(user.Sid, eventArgs.UserToken.RemoteEndPoint));
                }
            }
            finally
            {
                Clients.ExitUpgradeableReadLock();
            }
        }


        /// <summary>
        /// Flood check first, then a check that the source and target sids required by the message
        /// type are present. Generic OnMessageRecieved subscribers can then mark the message
        /// processed, which skips the handler table entirely. A command with no handler throws, and
        /// the caller logs that and continues with the next message.
        /// </summary>
        private bool ProcessMessage(UserEntity user, ProtocolMessage message)
        {
            if (_floodProtector.IsMessagesFlood(user, message))
            {
                throw new FloodByCommandException(this, user, message);
            }

            // Broadcast, UDP and Feature need a source sid; Direct and Echo need both source and
            // target; Client, Hub and Info need neither.
            switch (message.Type)
            {
                case ProtocolMessageType.Broadcast:
                case ProtocolMessageType.UDP:
                    if (!message.HasSid)
                    {
                        throw new Exception("");
                    }
                    break;
                case ProtocolMessageType.Direct:
                case ProtocolMessageType.Echo:
                    if (!message.HasSid || !message.HasTargetSid)
                    {
                        throw new Exception("");
                    }
                    break;
                case ProtocolMessageType.Feature:
                    if (!message.HasSid)
                    {
                        throw new Exception("");
                    }
                    break;
                case ProtocolMessageType.Client:
                    break;
                case ProtocolMessageType.Hub:
                    break;
                case ProtocolMessageType.Info:
                    break;
            }
            var stopWatch = Stopwatch.StartNew();
            try
            {
                if (OnMessageRecieved != null)
                {
                    var eventArgs = new ProtocolMessageEventArgs(user, message);
                    OnMessageRecieved(this, eventArgs);

                    if (eventArgs.IsMessageProccessed)
                    {
                        return true;
                    }
                }

                if (_protocolMessageHandlers.ContainsKey(message.Command))
                {
                    return _protocolMessageHandlers[message.Command](user, message);
                }

                throw new NotImplementedException("Поддержка сообщения " + message.Command + " ещё не реализована");
            }
            finally
            {
                // Stopped in finally, so the elapsed time is logged even when the handler throws.
                stopWatch.Stop();
                _logger.Info("Parsed in {0}", stopWatch.Elapsed);
            }
        }



        /// <summary>
        /// SUP is checked for flooding, offered to OnSUPMessageRecieved subscribers, verified, and
        /// then applied to the user's feature set. The first accepted SUP moves a Protocol user to
        /// Identify. A later SUP from a Normal user only changes the features.
        /// </summary>
        private bool ProcessSUPMessage(UserEntity user, ProtocolMessage message)
        {
            if (_floodProtector.IsSUPFlood(user,message))
            {
                throw new FLoodBySUPException(this, user, message);
            }

            if (OnSUPMessageRecieved != null)
            {
                var eventArgs = new ProtocolMessageEventArgs(user, message);
                OnSUPMessageRecieved(this, eventArgs);

                if (eventArgs.IsMessageProccessed)
                {
                    return true;
                }
            }

            if (_verifySUPMessage(user, message))
            {
                // Applied in field order, so ADX followed by REX leaves X removed, while REX
                // followed by ADX leaves it added.
                foreach (var kvp in message.Fields)
                {
                    if (kvp.Key == "AD")
                    {
                        user.Supports.Add(kvp.Value);
                    }
                    else if (kvp.Key == "RE")
                    {
                        user.Supports.Remove(kvp.Value);
                    }
                }

                // Checked after the changes are applied, so a later SUP that removes BASE or TIGR
                // disconnects even a Normal user.
                if (!user.Supports.Contains("BASE"))
                {
                    DisconnectUser(user,
                        new STAProtocolMessage(Severity.Error, ErrorCode.ProtocolGeneric,
                            "Client must have 'BASE' protocol support"));
                    return false;
                }
                if (!user.Supports.Contains("TIGR"))
                {
                    DisconnectUser(user,
                        new STAProtocolMessage(Severity.Error, ErrorCode.ProtocolGeneric,
                            "Client must have 'TIGT' protocol support"));
                    return false;
                }

                if (user.State == ProtocolState.Protocol)
                {
                    _protocolLogger.Info("User {0} enters in IDENTIFY stage", user);
                    // Replies in order: the hub's supports, a SID message carrying the user's own
                    // sid, and the hub's information. Only then does the state move to Identify,
                    // where INF is accepted.
                    user.SendMessage(Hub.SupportsMessage);
                    user.SendMessage(new ProtocolMessage(ProtocolMessageType.Info, "SID", user.Sid));
                    user.SendMessage(Hub.Information);

                    user.State = ProtocolState.Identify;
                }

                if (OnSUPMessageProcessed != null)
                {
                    OnSUPMessageProcessed(this, new ProtocolMessageEventArgs(user, message));
                }
                return true;
            }
            else
            {
                if (user.State == ProtocolState.Protocol)
                {
                    DisconnectUser(user,
                        new STAProtocolMessage(Severity.Error, ErrorCode.ProtocolGeneric,
                            "Malformed INF command"));
                    return false;
                }
                else
                {
                    user.SendMessage(new STAProtocolMessage(Severity.Recoverable, ErrorCode.ProtocolGeneric,
                                                            "Malformed INF command"));
                    return false;
                }
            }
        }

        /// <summary>
        /// INF is checked for flooding and offered to OnINFMessageRecieved subscribers. In Normal,
        /// changes of ID/PD, nick or network fields are refused. In Identify, ID is validated
        /// against PD, then duplicates are rejected, and either the password step starts or the
        /// user joins. The user's fields are updated from the message before it is relayed.
        /// </summary>
        private bool ProcessINFMessage(UserEntity user, ProtocolMessage message)
        {
            
            if (_floodProtector.IsINFFlood(user, message))
            {
                throw new FloodByINFException(this, user, message);
            }

            if (OnINFMessageRecieved != null)
            {
                var eventArgs = new ProtocolMessageEventArgs(user, message);
                OnINFMessageRecieved(this, eventArgs);

                if (eventArgs.IsMessageProccessed)
                {
                    return true;
                }
            }

            // handle stage 3
            if (user.State == ProtocolState.Normal || user.State == ProtocolState.Identify)
            {
                // validate to illegal infromation (IPs, Ports)
                if (user.State == ProtocolState.Normal)
                {
                    // Normal work mode

                    if (message.ContainsField("ID") || message.ContainsField("PD"))
                    {
                        throw new NotImplementedException("No ID or PD params must be set in INF Message!");
                    }

                    if (message.ContainsField("NI"))
                    {
                        throw new NotImplementedException("Changing nick is not implemented");
                    }

                    if (message.ContainsField("I4") || message.ContainsField("I6") || message.ContainsField("U4") ||
                        message.ContainsField("U6"))
                    {
                        throw new NotImplementedException("Changing of network info is not yet implemented");
                    }
                }
                else if (user.State == ProtocolState.Identify)
                {
                    // ID and PD are both required in Identify, because the ID check below hashes
                    // PD.
                    string id = message.GetField("ID");
                    string pid = message.GetField("PD");

                    if (String.IsNullOrEmpty(id) || String.IsNullOrEmpty(pid))
                    {
                        throw new NotImplementedException("ID and PD must not be null.");
                    }

                    string nick = message.GetField("NI");

                    if (String.IsNullOrEmpty(nick))
                    {
                        throw new NotImplementedException("Nickname (NI) must be defined.");
                    }


                    // The hash comes from the user entity, chosen there from the features agreed
                    // in SUP.
                    using (var hashAlg = user.GetHashAlgorithm())
                    {
                        if (hashAlg == null)
                        {
                            throw new NotImplementedException("BURGA!!!");
                        }

                        byte[] idBytes = Base32.Decode(id);
                        byte[] pidBytes = Base32.Decode(pid);

                        // ID and PD must decode to equal byte lengths before hashing.
                        if (idBytes.Length != pidBytes.Length)
                        {
                            throw new NotImplementedException("WAAARHG!!!!");
                        }

                        hashAlg.Initialize();

                        // The decoded ID must equal the hash of the decoded PD. A client sending
                        // an ID not derived from its PD is disconnected with InvalidPID. The
                        // exception thrown right after is caught and logged by the per-message
                        // catch in OnClientDataRecieved.
                        byte[] computedHash = hashAlg.ComputeHash(pidBytes);
                        if (!idBytes.SequenceEqual(computedHash))
                        {
                            DisconnectUser(user,
                                new STAProtocolMessage(Severity.Error, ErrorCode.InvalidPID,
                                                       "PID does not correspond to CID"));
                            throw new NotImplementedException("WAAAAARRGH!!!!");
                        }

                    }

                }

                try
                {
                    Clients.EnterUpgradeableReadLock();

                    // A lazy query, re-evaluated by every Any and foreach below, so each pass sees
                    // Clients as it is at that moment. It excludes entities still in Protocol and
                    // the sender itself.
                    var existedUsers = Clients.Values.Where(x => x.State != ProtocolState.Protocol && x != user);
                    if (user.State == ProtocolState.Identify)
                    {
                        // CIDs must be unique. Nicks are compared ignoring case, so "Bob" collides
                        // with "bob".
                        if (existedUsers.Any(x => x["ID"] == message["ID"]))
                        {
                            throw new NotImplementedException("Duplicated CID");
                        }
                        if (existedUsers.Any(x => message["NI"].Equals(x["NI"], StringComparison.InvariantCultureIgnoreCase)))
                        {
                            throw new NotImplementedException("Duplicate NI while indentify");
                        }

                        // A nick found in the repository means a registered account. The user goes
                        // to Verify and the INF is held by AuthorizeUser instead of being relayed;
                        // the finally below still releases the lock on that return.
                        var persistacedUser = _persistanceManager.UsersRepository.FindByName(message["NI"]);
                        if (persistacedUser != null)
                        {
                            user.State = ProtocolState.Verify;
                            return AuthorizeUser(message, user, persistacedUser);
                        }

                    }
                    else
                    {
                        if (message.ContainsField("NI") && existedUsers.Any(x => x["NI"].Equals(message["NI"])))
                        {
                            throw new NotImplementedException();
                        }
                    }


                    // PD is dropped before the fields are copied onto the user and the message is
                    // relayed, so the PD value is neither stored on the entity nor sent to other
                    // clients.
                    message.RemoveField("PD");
                    foreach (var kvp in message.Fields)
                    {
                        user[kvp.Key] = kvp.Value;
                    }

                    // In Normal state only the changed fields go out to the others.
                    if (user.State == ProtocolState.Normal)
                    {
                        foreach (AbstractEntity client in existedUsers)
                        {
                            client.SendMessage(message);
                        }
                    }
                    else
                    {
                        // Each already-present user gets the newcomer's INF, and the newcomer gets
                        // each of theirs, so both sides learn about each other in one pass.
                        foreach (AbstractEntity client in existedUsers)
                        {
                            // Sending Identify info to just conntected
                            client.SendMessage(message);
                            user.SendMessage(client.Information);
                        }

                        // The state becomes Normal before the user receives its own INF and before
                        // the join event fires.
                        user.State = ProtocolState.Normal;
                        user.SendMessage(message);
                        OnUserJoinedHub(user);
                    }
                }
                finally
                {
                    Clients.ExitUpgradeableReadLock();
                }
            }
            else
            {
                throw new NotImplementedException();
            }

            if (OnINFMessageProcessed != null)
            {
                OnINFMessageProcessed(this, new ProtocolMessageEventArgs(user, message));
            }
            return true;

        }


        /// <summary>
        /// Stores the repository record on the entity and copies the INF fields, without PD, onto
        /// the user. It then answers with GPA carrying a fresh random salt. It returns true so the
        /// rest of the received chunk, such as a PAS, still gets processed.
        /// </summary>
        private bool AuthorizeUser(ProtocolMessage message, UserEntity user, Persistant.Entities.User creditnials)
        {
            user.Persistant = creditnials;
            // The user holds the INF until the password is checked (ProcessPASMessage).
            message.RemoveField("PD");
            foreach (var kvp in message.Fields)
            {
                user[kvp.Key] = kvp.Value;
            }

            var getPasMsg = new ProtocolMessage(ProtocolMessageType.Info, "GPA");

            // 24 bytes, matching the 24 that ProcessPASMessage reserves after the password when
            // sizing its buffer.
            var salt = new byte[24];
            using (var rnd = new RNGCryptoServiceProvider())
            {
                rnd.GetBytes(salt);
            }
            // The indexer overwrites any earlier salt, so only the most recent GPA can be
            // answered.
            _usersPasswordSalts[user] = salt;
            getPasMsg.AddField(Base32.Encode(salt, false));
            

            user.SendMessage(getPasMsg);

            return true;
        }

        /// <summary>
        /// MSG is checked for flooding and offered to OnMSGMessageRecieved subscribers. A broadcast
        /// whose text starts with '!' or '+' goes to UserCommands; any other broadcast is relayed.
        /// An Echo message goes to the target and back to the sender. An empty first field makes
        /// the index access throw, and the caller logs that exception.
        /// </summary>
        private bool ProcessMSGMessage(UserEntity user, ProtocolMessage message)
        {

            if (_floodProtector.IsMSGFlood(user, message))
            {
                throw new FloodByMSGException(this, user, message);
            }

            if (OnMSGMessageRecieved != null)
            {
                var eventArgs = new ProtocolMessageEventArgs(user, message);
                OnMSGMessageRecieved(this, eventArgs);

                if (eventArgs.IsMessageProccessed)
                {
                    return true;
                }
            }

            if (_verifyMSGMessage(user, message))
            {
                if (message.Type == ProtocolMessageType.Broadcast)
                {
                    if (message.GetField(0)[0] == '!' || message.GetField(0)[0] == '+')
                    {
                        var result = UserCommands.Process(user, message);

                        if (result != UserCommandProcessResult.Ok)
                        {
                            throw new NotImplementedException("Информирование о неудачном выполнении команды");
                        }
                    }
                    else
                    {
                        Clients.EnterReadLock();
                        // Relayed to every entity in Normal, which includes the sender when it is
                        // Normal, so it sees its own message.
                        foreach (var client in Clients.Values.Where(entity => entity.State == ProtocolState.Normal))
                        {
                            client.SendMessage(message);
                        }
                        Clients.ExitReadLock();
                    }
                }
                else if (message.Type == ProtocolMessageType.Echo)
                {
                    Clients.EnterReadLock();
                    AbstractEntity targetUser;
                    if (!Clients.TryGetValue(message.TargetSid, out targetUser))
                    {
                        // The read lock is released before throwing, so the exception does not
                        // leave it held.
                        Clients.ExitReadLock();
                        throw new NotImplementedException("Обработка отсутвия пользователя назначения не реализована");
                    }
                    // Echo type: the sender gets its own copy along with the target.
                    user.SendMessage(message);
                    targetUser.SendMessage(message);
                    Clients.ExitReadLock();
                }
                else
                {
                    throw new NotImplementedException("Обработка сообщения MSG типа " + message.Type + " не реализована");
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Only Normal users may search. The search goes to every Normal entity, including the
        /// sender. In other states it returns false, which stops the rest of the chunk.
        /// </summary>
        private bool ProcessSCHMessage(UserEntity user, ProtocolMessage message)
        {
            if (user.State == ProtocolState.Normal)
            {
                // Respond just to clients
            
                try
                {
                    Clients.EnterReadLock();
                    foreach (AbstractEntity client in Clients.Values)
                    {
                        if(client.State == ProtocolState.Normal)
                        {
                            client.SendMessage(message);
                        }
                    }
                }
                finally
                {
                    Clients.ExitReadLock();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// A search result goes only to the entity at the target sid. An unknown target throws, and
        /// the finally still releases the read lock.
        /// </summary>
        private bool ProcessRESMessage(UserEntity user, ProtocolMessage message)
        {
            if (user.State == ProtocolState.Normal)
            {
                
                try
                {
                    Clients.EnterReadLock();
                    AbstractEntity client;
                    if (Clients.TryGetValue(message.TargetSid, out client))
                    {
                        client.SendMessage(message);
                        return true;
                    }
                    throw new NotImplementedException();
                }
                finally
                {
                    Clients.ExitReadLock();
                }
            }
            return false;
        }

        /// <summary>
        /// Shared by CTM, RCM, NAT and RNT, and forwards only to the target sid. Like RES, it
        /// requires a Normal sender and throws on an unknown target.
        /// </summary>
        private bool ProcessReturnMessage(UserEntity user, ProtocolMessage message)
        {
            if (user.State == ProtocolState.Normal)
            {

                try
                {
                    Clients.EnterReadLock();
                    AbstractEntity client;
                    if (Clients.TryGetValue(message.TargetSid, out client))
                    {
                        client.SendMessage(message);
                        return true;
                    }
                    throw new NotImplementedException();
                }
                finally
                {
                    Clients.ExitReadLock();
                }
            }
            return false;
        }

        /// <summary>
        /// Requires the Verify state, a stored salt and a repository record. It builds the bytes of
        /// the UTF-8 password followed by the 24-byte salt, hashes them with Tiger, and compares
        /// the result with the Base32-decoded first field. For example, password "abc" gives a
        /// 3+24=27-byte input. A mismatch disconnects the user with BadPassword and returns false.
        /// </summary>
        private bool ProcessPASMessage(UserEntity user, ProtocolMessage message)
        {
            if (user.State != ProtocolState.Verify)
            {
                throw new NotImplementedException();
            }

            if (!_usersPasswordSalts.ContainsKey(user))
            {
                throw new NotImplementedException();
            }

            if(user.Persistant == null)
            {
                throw new NotImplementedException();
            }

            var userPassBytes = Encoding.UTF8.GetBytes(user.Persistant.Password);
            var preparedHash = new byte[24 + userPassBytes.Length];
            Buffer.BlockCopy(userPassBytes, 0, preparedHash, 0, userPassBytes.Length);
            Buffer.BlockCopy(_usersPasswordSalts[user], 0, preparedHash, userPassBytes.Length, _usersPasswordSalts[user].Length);

            var responseHash = Base32.Decode(message.GetField(0));

            using (var hashAlg = new Tiger())
            {
                hashAlg.Initialize();
                preparedHash = hashAlg.ComputeHash(preparedHash);

                if (!preparedHash.SequenceEqual(responseHash))
                {
                    DisconnectUser(user,
                        new STAProtocolMessage(Severity.Error, ErrorCode.BadPassword, "Invalid password"));
                    return false;
                }
            }

            // The INF that AuthorizeUser put on the user enters the hub, marked registered.
            user.Flags = EntityType.Registered;
            try
            {
                // Only a read lock is needed, because this loop only sends and does not change
                // Clients.
                Clients.EnterReadLock();
                foreach (AbstractEntity client in Clients.Values.Where(x => x.State != ProtocolState.Protocol && x != user))
                {
                    // Each present user and the newcomer exchange their information, mirroring the
                    // Identify join in ProcessINFMessage.
                    client.SendMessage(user.Information);
                    user.SendMessage(client.Information);
                }
            }
            finally
            {
                Clients.ExitReadLock();
            }

            // The state becomes Normal before the user gets its own information and the join event
            // fires.
            user.State = ProtocolState.Normal;
            user.SendMessage(user.Information);
            OnUserJoinedHub(user);
            return true;
        }

        /// <summary>
        /// Set in Init and null before it. ProcessSUPMessage sends its SupportsMessage and
        /// Information.
        /// </summary>
        public HubEntitiy Hub
        {
            get; 
            private set;
        }

        /// <summary>
        /// Set in Init with Sid 1 and added to Clients. The join greeting uses its sid as the
        /// source.
        /// </summary>
        public BotEntity Bot
        {
            get; 
            private set;
        }

        public void ValidateUser()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Does nothing for an entity in the Unknown state. Otherwise, under the write lock, it
        /// removes the entity from Clients, then disconnects it with the optional message. If its
        /// state compares greater than Identify, it sends QUI to the rest.
        /// </summary>
        public void DisconnectUser(AbstractEntity user, ProtocolMessage message)
        {
            if (user.State != ProtocolState.Unknown)
            {
                Debug.Assert(Clients.ContainsKey(user.Sid), "Использование неправильной логики");
                try
                {
                    Clients.EnterWriteLock();
                    // Removing before InformUsersAboutExit means the leaving entity is no longer
                    // enumerated there, so it is not sent its own QUI.
                    Clients.Remove(user.Sid);
                    user.Disconnect(message);
                    if (user.State > ProtocolState.Identify)
                    {
                        InformUsersAboutExit(user);
                    }
                }
                finally
                {
                    Clients.ExitWriteLock();
                }
            }
            
        }

        /// <summary>
        /// Sends one QUI carrying the leaving sid to every Normal entity. It runs inside
        /// DisconnectUser's write lock, so Clients cannot change while it is enumerated.
        /// </summary>
        private void InformUsersAboutExit(AbstractEntity user)
        {
            Debug.Assert(user.State == ProtocolState.Normal);
            var quitMsg = new ProtocolMessage(ProtocolMessageType.Info, "QUI",user.Sid);
            foreach (AbstractEntity client in Clients.Values)
            {
                if (client.State == ProtocolState.Normal)
                {
                    client.SendMessage(quitMsg);
                }
                
            }
        }
    }
}
