namespace msclr.interop
{
    // Base class of the context nodes that a marshal_context disposes
    internal class context_node_base
    {
        // Is a context required
        public static bool _Needs_Context = true;
    }
}
