using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.TwoFactorAuthenticationPlugin;
using cyravik.Contract.Operations.UserManagement;
using cyravik.Contract.Plugins.AuthenticationModulePlugin;
using cyravik.Contract.Plugins.TwoFactorAuthenticationPlugin;
using ServiceStack;
using Xunit;

namespace Server.Tests
{
    [Collection("server")]
    public class TwoFactorTests
    {
        private readonly ServerHost _host;

        public TwoFactorTests(ServerHost host)
        {
            _host = host;
        }

        /// <summary>
        /// With the built-in OTP plug-in guarding UserLogin, a login is refused without the second
        /// factor and with a wrong code; the code computed from the secret the server handed out at
        /// enrolment completes it, and the next login is checked against the stored secret.
        /// </summary>
        [Fact]
        public void OtpLoginNeedsTheCodeFromTheStoredSecret()
        {
            var admin = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                client.Send<Admin_SetTwoFactorAuthenticationPluginConfigurationResponse>(new Admin_SetTwoFactorAuthenticationPluginConfiguration
                {
                    SessionGuid = admin,
                    TwoFactorAuthenticationPluginConfiguration = new dtoTwofactorauthenticationpluginconfiguration { Systemreference = 1, Twofactorauthenticationpluginclass = "cyravik.Plugins.TwoFactorAuthenticationPlugin.OTP", Twofactorauthenticationpluginname = "OTP", Displayname = "OTP", Isactive = 1 },
                    ConfigurationPropertyList = new List<TwoFactorAuthenticationPluginConfigurationValue>
                    {
                        new TwoFactorAuthenticationPluginConfigurationValue { FieldName = "DatabaseLocation", FieldType = "S", FieldValueString = Path.Combine(_host.BaseFolder, "otp") },
                        new TwoFactorAuthenticationPluginConfigurationValue { FieldName = "Services", FieldType = "S", FieldValueString = "UserLogin" }
                    }
                });
                // The finally switches every two-factor configuration off directly in the table,
                // even if an assertion fails. Later logins on the shared host are then not guarded
                // by OTP.
                try
                {
                    // Enrolment: the first login asks for the factor; the server hands out the secret.
                    var required = Assert.Throws<WebServiceException>(() => Login(client));
                    Assert.Equal("TwoFactorAuthenticationRequiredException", required.ErrorCode);
                    // The refusal's metadata carries TwoFactorToken and RequestToken, and both are
                    // needed to fetch the login result later.
                    var tokens = required.ResponseStatus.Errors[0].Meta;
                    var information = client.Send<Get2FAInformationResponse>(new Get2FAInformation { TwoFactorToken = tokens["TwoFactorToken"] }).Information;
                    // The KEY is grouped with dashes for display, and the dashes are removed
                    // before base32 decoding.
                    string secret = FromBase32(information.Single(p => p.FieldName == "KEY").FieldValueString.Replace("-", ""));

                    // The wrong code always differs from the current one: "111111" is used if the
                    // current code happens to be "000000".
                    var wrong = Assert.Throws<WebServiceException>(() => Validate(client, tokens, "000000" == Code(secret) ? "111111" : "000000"));
                    Assert.Equal("TwoFactorAuthenticationValidationException", wrong.ErrorCode);
                    Validate(client, tokens, Code(secret));
                    // Once validated, the pending login is fetched with both tokens and yields the
                    // administrator's session.
                    Assert.Equal("Administrator", client.Send<UserLoginResponse>(new Get2FAResponseRequest { TwoFactorToken = tokens["TwoFactorToken"], RequestToken = tokens["RequestToken"] }).Usersession.Userloginname);

                    // The next login is refused again until the code of the now stored secret is given.
                    required = Assert.Throws<WebServiceException>(() => Login(client));
                    tokens = required.ResponseStatus.Errors[0].Meta;
                    // After enrolment the server no longer hands out KEY, so the secret kept from
                    // the first round is used.
                    Assert.DoesNotContain(client.Send<Get2FAInformationResponse>(new Get2FAInformation { TwoFactorToken = tokens["TwoFactorToken"] }).Information, p => p.FieldName == "KEY");
                    Validate(client, tokens, Code(secret));
                    var login = client.Send<UserLoginResponse>(new Get2FAResponseRequest { TwoFactorToken = tokens["TwoFactorToken"], RequestToken = tokens["RequestToken"] });
                    Assert.NotEqual(Guid.Empty, Guid.Parse(login.Usersession.Sessionguid));
                }
                finally
                {
                    _host.Scalar("update dwadmin.twofactorauthenticationpluginconfiguration set isactive = 0");
                }
            }
        }

        private static UserLoginResponse Login(JsonServiceClient client)
        {
            // As the clients send it: the standard module's login form fields.
            var form = new List<AuthenticationInformationValue>
            {
                new AuthenticationInformationValue { FieldId = 1, FieldName = "Username", FieldType = "S", FieldValueString = "Administrator" },
                new AuthenticationInformationValue { FieldId = 2, FieldName = "Password", FieldType = "S", FieldValueString = ServerHost.AdminPassword }
            };
            return client.Send<UserLoginResponse>(new UserLogin { SystemReferenceId = 1, AuthenticationInformation = form, AuthenticationModuleConfigurationId = 1, UiCulture = "en-GB", LogoutExistingSession = true });
        }

        private static void Validate(JsonServiceClient client, Dictionary<string, string> tokens, string code)
        {
            client.Send<Validate2FARequestResponse>(new Validate2FARequest { TwoFactorToken = tokens["TwoFactorToken"], ValidationInformation = new List<dvObjectProperty> { new dvObjectProperty { FieldName = "TOTP", FieldType = "S", FieldValueString = code } } });
        }

        /// <summary>RFC 6238 time-based code (HMAC-SHA1, 30 s steps, 6 digits).</summary>
        private static string Code(string secret)
        {
            long step = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 30;
            // BitConverter gives the machine's byte order, which is little-endian on the usual
            // platforms. Reversing yields the 8-byte big-endian counter the HMAC input requires.
            byte[] counter = BitConverter.GetBytes(step);
            Array.Reverse(counter);
            // The key is the ASCII bytes of the decoded secret, the form FromBase32 returns.
            byte[] hash = new HMACSHA1(System.Text.Encoding.ASCII.GetBytes(secret)).ComputeHash(counter);
            // The low 4 bits of the last of SHA-1's 20 bytes pick an offset from 0 to 15, so
            // offset + 3 is at most 18 and stays within the hash.
            int offset = hash[19] & 0xf;
            // Masking the top bit keeps the 31-bit value non-negative before the modulo.
            int binary = ((hash[offset] & 0x7f) << 24) | (hash[offset + 1] << 16) | (hash[offset + 2] << 8) | hash[offset + 3];
            // This keeps the low six decimal digits, zero-padded, so 1234 becomes "001234".
            return (binary % 1000000).ToString("000000");
        }

        /// <summary>RFC 4648 base32 (no padding) to the ASCII secret.</summary>
        private static string FromBase32(string text)
        {
            const string alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
            var bytes = new List<byte>();
            int buffer = 0, bits = 0;
            foreach (char c in text)
            {
                // Each character adds 5 bits, and once 8 or more are pending the top 8 go out as a
                // byte. Eight characters give 40 bits, or 5 bytes, and fewer than 8 leftover bits
                // are dropped, as for unpadded input.
                buffer = (buffer << 5) | alphabet.IndexOf(c);
                bits += 5;
                if (bits >= 8)
                {
                    bytes.Add((byte)(buffer >> (bits - 8)));
                    bits -= 8;
                }
            }
            return System.Text.Encoding.ASCII.GetString(bytes.ToArray());
        }
    }
}
