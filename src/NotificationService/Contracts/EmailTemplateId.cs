/*
 * String constants naming email template identifiers.
 */
namespace NotificationService.Contracts;

public static class EmailTemplateId
{
    public const string END_USER_TWO_FA_VERIFICATION_CODE = "EndUserTwoFaVerificationCode";
}
