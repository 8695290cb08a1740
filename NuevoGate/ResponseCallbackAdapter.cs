// Managed holder of the native response callback; the module only stores it in an auto_gcroot.
internal class ResponseCallbackAdapter
{
}
