/*
 * libLibLicenseU.so: a stand-in for the licence-code decoder LibLicenseU.dll (Zalriza.Common DllAuthControlApi, called by
 * ZyAuthControlForm). The licence check stays in force: every licence code is refused.
 */
#define EXPORT __attribute__((visibility("default")))

/* Path of the decoder's resource DLL; nothing to load here. */
EXPORT void SetDllResPath(const char *res_path)
{
    (void)res_path;
}

/* Decodes a licence code into the licence XML: refused, the output stays empty. */
EXPORT int GetZyLicense(const char *licence_code, unsigned char *out_xml)
{
    (void)licence_code;
    if (out_xml != 0) out_xml[0] = 0;
    return 0;
}
