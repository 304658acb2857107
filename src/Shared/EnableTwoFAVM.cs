/*
 * Modal that turns two-factor sign-in on or off for User. Reading QR creates a fresh TOTP secret
 * once, keeps it, and renders it as a PNG data URI for an authenticator app. SubmitAsync then
 * sends that secret with the typed code to enable, or only the code to disable.
 */
using System.Security.Cryptography;
using Microsoft.AspNetCore.Components;
using QRCoder;
using BRIVATIA.Bend.Shared.Models;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Shared;

public class EnableTwoFAVM : ModalComponentBase, ISubmittable
{
    public API API;
    public AdminUser User;
    protected string Message;
    protected string TotpVerification;
    private string _qr;
    private string TotpKey;

    protected string QR
    {
        get
        {
            if (_qr is not null) return _qr;
            return GetQR();
        }
    }

    private string GetQR()
    {
        // 32 random bytes are kept as Base64 for the API and re-encoded as Base32 for the otpauth
        // URI.
        TotpKey =Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
        var secret = Base32.ToBase32String(Convert.FromBase64String(TotpKey), false);
        string qrText = $"otpauth://totp/BETIS - {API.Options.BendAPIEndpoints[API.SelectedEndpoint].Item1}?secret={secret}&algorithm=SHA1&digits=6&period=30";
        QRCodeGenerator qrGenerator = new QRCodeGenerator();
        QRCodeData qrCodeData = qrGenerator.CreateQrCode(qrText, QRCodeGenerator.ECCLevel.M);
        PngByteQRCode qrCode = new PngByteQRCode(qrCodeData);
        // 15 pixels per module, drawn without the quiet-zone border.
        var byteArray = qrCode.GetGraphic(15, false);
        return _qr = "data:image/png;base64," + Convert.ToBase64String(byteArray);
    }

    public async Task<bool> SubmitAsync()
    {
        Message = "";
        // Enabling uses TotpKey, which is set only once QR has been read, so the code must be
        // shown before submitting.
        var status = User.TotpEnabled ? await API.DisableTwoFA(TotpVerification).ConfigureAwait(false) :await API.EnableTwoFA(TotpKey,TotpVerification).ConfigureAwait(false);
        if (!status) Message = User.TotpEnabled
            ? "Failed to disable 2FA - verify that you entered correct code and try again."
            : "Failed to enable 2FA - verify that you entered correct code and try again.";
        return status;
    }
}
