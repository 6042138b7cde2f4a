/*
 * Logs in against the live hub that the "Hub" collection shares, and tests the in-memory user
 * repository on its own. A registered nick makes the hub ask for a password with a salt. The
 * client answers with the Tiger hash of the password followed by the salt. The hub then either
 * admits the client, announcing its INF to everyone, or refuses it and drops it while other users
 * carry on.
 */
using System;
using System.Linq;
using System.Text;
using Xunit;
using ZeroHub.Engine.Persistant;
using ZeroHub.Engine.Persistant.Entities;
using ZeroHub.Engine.Utilities;

namespace ZeroHub.Tests
{
    [Collection("Hub")]
    public class LoginTests
    {
        private readonly HubFixture _hub;

        public LoginTests(HubFixture hub)
        {
            _hub = hub;
        }

        private AdcClient AskedForPassword(string nick, string password)
        {
            // The stored password is always s3cret; the password argument is only what the client
            // will try, so a wrong guess tests refusal.
            _hub.Engine.PersistanceManager.UsersRepository.Add(new User { Username = nick, Password = "s3cret" });

            var client = _hub.Identify(nick);
            var salt = Base32.Decode(client.Expect("IGPA ").Substring(5));
            // The hash covers the UTF-8 bytes of the password followed by the raw salt bytes, and
            // is sent as Base32 without padding.
            var hash = new Tiger().ComputeHash(Encoding.UTF8.GetBytes(password).Concat(salt).ToArray());
            client.Send("HPAS " + Base32.Encode(hash, false));
            return client;
        }

        [Fact]
        public void RightPasswordEntersAsRegisteredUser()
        {
            using (var ivan = _hub.Identify("ivan"))
            {
                // AAAB is Sid(1), the bot. Waiting for its message means ivan has finished logging
                // in before admin connects.
                ivan.Expect("BMSG AAAB ");
                using (var admin = AskedForPassword("admin", "s3cret"))
                {
                    // The existing users' INFs reach admin before admin's own INF does.
                    Assert.Contains(" NIivan", admin.Expect("BINF " + ivan.Sid));
                    var own = admin.Expect("BINF " + admin.Sid);
                    Assert.Contains(" NIadmin", own);
                    Assert.Contains(" CT2", own);
                    // The greeting arrives escaped, with \s standing for a space.
                    admin.Expect("BMSG AAAB HEllo\\sadmin");
                    Assert.Contains(" NIadmin", ivan.Expect("BINF " + admin.Sid));
                }
            }
        }

        [Fact]
        public void WrongPasswordIsRefusedAndTheHubGoesOn()
        {
            using (var judy = _hub.Identify("judy"))
            using (var root = AskedForPassword("root", "guess"))
            {
                Assert.StartsWith("ISTA 223 ", root.Expect("ISTA"));
                Assert.True(root.IsDropped());

                judy.Expect("BMSG AAAB ");
                var chat = "BMSG " + judy.Sid + " ok";
                judy.Send(chat);
                // Next skips the INF and QUI lines caused by root coming and going, so the first
                // other line must be judy's own broadcast echoed back.
                Assert.Equal(chat, judy.Next());
            }
        }

        [Fact]
        public void RepositoryFindsAddedUsersByNameAndId()
        {
            var repository = new InMemoryUserRepository();
            var user = new User { Id = 7, Username = "admin", Password = "s3cret" };
            repository.Add(user);

            Assert.Same(user, repository.FindByName("admin"));
            Assert.Null(repository.FindByName("guest"));
            Assert.Same(user, repository.Get(7));
            // The repository is new, so admin is its only user.
            Assert.Same(user, repository.GetAll().Single());
        }
    }
}
