/*
 * Checks that the two-factor exceptions become a ResponseStatus whose single error carries its own
 * error code and the tokens in Meta, and that this survives a JSON round trip through
 * UserLoginResponse. The required case carries both tokens needed to build the follow-up
 * Get2FAResponseRequest; the validation case carries only the two-factor token and the localized
 * text.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.TwoFactorAuthenticationPlugin;
using cyravik.Contract.Operations.UserManagement;
using ServiceStack;
using ServiceStack.Text;
using Xunit;

namespace Contract.Tests
{
    /// <summary>
    /// The server turns these exceptions into the error body of the failed call; the client reads
    /// the tokens from it to continue the two-factor flow.
    /// </summary>
    public class TwoFactorResponseStatusTests
    {
        /// <summary>
        /// Gives Message and LocalizedMessage the same text, so an assert on either field matches.
        /// </summary>
        private static LocalizedServerMessage Msg(string text)
        {
            return new LocalizedServerMessage { Message = text, LocalizedMessage = text };
        }

        [Fact]
        public void RequiredExceptionHandsBothTokensToTheClient()
        {
            var ex = new TwoFactorAuthenticationRequiredException("alice", "req-1", "tfa-1", Msg("Second factor needed"));

            // as the server writes the error body of the failed UserLogin, and the client reads it
            var body = new UserLoginResponse { ResponseStatus = ex.ToResponseStatus() }.ToJson();
            // Serializes and deserializes with ServiceStack.Text, so the tokens must survive JSON
            // and not just the in-memory object.
            var status = body.FromJson<UserLoginResponse>().ResponseStatus;

            Assert.Equal(401, ((IHasStatusCode)ex).StatusCode);
            // The top-level ErrorCode is the exception's type name, while the single error entry
            // has its own code.
            Assert.Equal("TwoFactorAuthenticationRequiredException", status.ErrorCode);
            Assert.Equal("Second factor needed", status.Message);
            var error = Assert.Single(status.Errors);
            Assert.Equal("2FA_REQUIRED", error.ErrorCode);

            // The constructor took "req-1" before "tfa-1", and they come back under RequestToken
            // and TwoFactorToken.
            var next = new Get2FAResponseRequest { TwoFactorToken = error.Meta["TwoFactorToken"], RequestToken = error.Meta["RequestToken"] };
            Assert.Equal("tfa-1", next.TwoFactorToken);
            Assert.Equal("req-1", next.RequestToken);
        }

        [Fact]
        public void ValidationExceptionCarriesLocalizedTextAndOnlyTheTwoFactorToken()
        {
            var msg = new LocalizedServerMessage { Message = "Invalid code", LocalizedMessage = "Code ungültig" };
            var status = new TwoFactorAuthenticationValidationException("alice", "tfa-2", msg).ToResponseStatus();

            var error = Assert.Single(status.Errors);
            Assert.Equal("2FA_VALIDATION", error.ErrorCode);
            // The error entry takes LocalizedMessage, not Message.
            Assert.Equal("Code ungültig", error.Message);
            Assert.Equal("tfa-2", error.Meta["TwoFactorToken"]);
            Assert.False(error.Meta.ContainsKey("RequestToken"));
        }
    }
}
