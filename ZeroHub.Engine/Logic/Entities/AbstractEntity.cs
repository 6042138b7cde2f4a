/*
 * Base for hub entities that keeps ADC information fields in a StringDictionary keyed by
 * two-letter codes and exposes the common ones as properties. The named setters clear
 * _cachedInformationMessage, and Information rebuilds it from all fields on its next read, so one
 * INF broadcast message is reused until a field changes through them. SendMessage and Disconnect
 * are virtual for subclasses to override; Disconnect(message) calls both in turn.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using ZeroHub.Engine.Logic.Protocol;
using ZeroHub.Engine.Network;
using ZeroHub.Engine.Persistant.Entities;
using ZeroHub.Engine.Utilities;

namespace ZeroHub.Engine.Logic.Entities
{
    public abstract class AbstractEntity : IEquatable<SocketUserToken>
    {
        /// <summary>
        /// StringDictionary keys are case-insensitive and stored lower-cased, so "NI" and "ni" name
        /// one field; a missing key reads as null.
        /// </summary>
        protected readonly StringDictionary InformationFields = new StringDictionary();

        protected EntityType EntityFlags;
        protected ProtocolMessage _cachedInformationMessage;

        protected AbstractEntity(Sid sid)
        {
            Sid = sid;
            Supports = new StringCollection();
        }
        
        /// <summary>
        /// Leaves Sid and Supports null; only the Sid constructor creates Supports.
        /// </summary>
        public AbstractEntity()
        {
        }

        /// <summary>
        /// Writes here do not clear the cached INF message; only the named property setters do.
        /// </summary>
        public string this[string key]
        {
            get { return InformationFields[key]; }
            set { InformationFields[key] = value; }
        }

        #region Protocol Properties

        #region BASIC PROPERTIES
        
        public Sid Sid { get; protected set; }
        public EntityType Flags
        {
            get { return EntityFlags; }
            set
            {
                _cachedInformationMessage = null;
                EntityFlags = value;
                // CT holds the flags as a decimal number string, so several combined EntityType
                // bits travel as one integer.
                this["CT"] = ((int)value).ToString();
            }
        }

        public StringCollection Supports { get; private set; }

        public ProtocolState State { get; set; }

        #endregion
        
        #region INF PROPERTIES
        
        public string Nickname
        {
            get
            {
                // Debug.Assert runs only in debug builds; there it checks that the entity has
                // passed the Protocol state before its INF fields are read.
                Debug.Assert(State > ProtocolState.Protocol);
                return this["NI"];
            }
            set
            {
                _cachedInformationMessage = null;
                this["NI"] = value;
            }
        }
        
        public string CID
        {
            get { return this["ID"]; }
        }

        public string PID
        {
            get { return this["PD"]; }
        }
        
        public string Description
        {
            get
            {
                Debug.Assert(State > ProtocolState.Protocol);
                return this["DE"];
            }
            set
            {
                _cachedInformationMessage = null;
                this["DE"] = value;
            }
        }
        
        public string Version
        {
            get
            {
                Debug.Assert(State > ProtocolState.Protocol);
                return this["VE"];
            }
            set 
            {
                _cachedInformationMessage = null;
                this["VE"] = value;
            }
        }

        #endregion

        #endregion

        #region Other Properties

        public ProtocolMessage Information
        {
            get
            {
                lock (this)
                {
                    if (_cachedInformationMessage == null)
                    {
                        _cachedInformationMessage = new ProtocolMessage(ProtocolMessageType.Broadcast, "INF", Sid);

                        foreach (DictionaryEntry item in this.InformationFields)
                        {
                            // The PD field, stored as "pd", is left out of the broadcast INF while
                            // still readable through PID.
                            if(item.Key.ToString() == "pd")
                                continue;

                            // AddField writes the lowercased name that the enumeration yields in
                            // upper case, as ADC has it.
                            _cachedInformationMessage.AddField(item.Key.ToString(), item.Value.ToString());
                        }
                    }

                    return _cachedInformationMessage;
                }
            }
        }

        #endregion

        #region Methods

        public bool VerifyInformation()
        {
            return true;
        }

        public virtual void SendMessage(ProtocolMessage message)
        {
        }

        public virtual void Disconnect()
        {
        }

        /// <summary>
        /// Sends first and then disconnects, both through the virtual overloads, so a subclass's
        /// overrides decide how each step happens.
        /// </summary>
        public virtual void Disconnect(ProtocolMessage message)
        {
            SendMessage(message);
            Disconnect();
        }

        public virtual bool Equals(SocketUserToken other)
        {
            return false;
        }

        public override string ToString()
        {
            return (string)Sid;
        }

        #endregion

        public User Persistant { get; set; }
    }
}
