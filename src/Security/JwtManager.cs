using System;
using System.Configuration;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Microsoft.IdentityModel.Tokens;

namespace Jalredex.TicketingSystem.API.Security
{
    /// <summary>
    /// Issues and validates the HMAC-signed JWT tokens of the API.
    /// </summary>
    public static class JwtManager
    {
        private static readonly byte[] _secret = Convert.FromBase64String(ConfigurationManager.AppSettings["JwtSecret"]);

        /// <summary>
        /// Generates a token for the user, in role Admin when isAdmin, valid for expireMinutes.
        /// </summary>
        public static string GenerateToken(string userName, bool isAdmin, int expireMinutes)
        {
            var identity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, userName) });
            if (isAdmin)
            {
                identity.AddClaim(new Claim(ClaimTypes.Role, "Admin"));
            }

            var now = DateTime.UtcNow;
            var tokenDescriptor = new SecurityTokenDescriptor
            {
                Subject = identity,
                NotBefore = now,
                Expires = now.AddMinutes(expireMinutes),
                SigningCredentials = new SigningCredentials(new SymmetricSecurityKey(_secret), SecurityAlgorithms.HmacSha256Signature)
            };

            var tokenHandler = new JwtSecurityTokenHandler();
            return tokenHandler.WriteToken(tokenHandler.CreateToken(tokenDescriptor));
        }

        /// <summary>
        /// Gives the principal of a valid token, or null for an invalid or expired one.
        /// </summary>
        public static ClaimsPrincipal GetPrincipal(string token)
        {
            try
            {
                var validationParameters = new TokenValidationParameters
                {
                    RequireExpirationTime = true,
                    ValidateIssuer = false,
                    ValidateAudience = false,
                    ClockSkew = TimeSpan.Zero,
                    IssuerSigningKey = new SymmetricSecurityKey(_secret)
                };
                return new JwtSecurityTokenHandler().ValidateToken(token, validationParameters, out _);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
