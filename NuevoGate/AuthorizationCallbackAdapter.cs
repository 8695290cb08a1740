// Managed holder of the native authorization callback; the module only stores it in an auto_gcroot.
internal class AuthorizationCallbackAdapter
{
}
