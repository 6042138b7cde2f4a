/*
 * A plain dictionary from Sid to entity, with no members of its own.
 */
using System.Collections.Generic;
using ZeroHub.Engine.Logic.Entities;
using ZeroHub.Engine.Logic.Protocol;

namespace ZeroHub.Engine.Logic
{
    internal class UsersHashTable : Dictionary<Sid, AbstractEntity>
    {
    }
}
