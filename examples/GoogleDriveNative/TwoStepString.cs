// The native host's side of a string handed back in two steps: ask for the size, then hand a buffer that large.
public static unsafe class TwoStepString
{
    public delegate int Call(char* buffer, int* size);

    public static string Get(Call call)
    {
        int size = 0;
        call(null, &size);
        char* buffer = stackalloc char[size];
        call(buffer, &size);
        return new string(buffer);
    }
}
