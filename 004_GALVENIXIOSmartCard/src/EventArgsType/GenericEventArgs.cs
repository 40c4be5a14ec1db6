/*
 * Event arguments that carry a single value of any type, set once in the constructor and then only
 * read.
 */
using System;

namespace GALVENIX.IO.SmartCard.EventArgsType
{
    public class GenericEventArgs<T> : EventArgs
    {
        private readonly T argument;

        public GenericEventArgs(T argument)
        {
            this.argument = argument;
        }

        public T Argument
        {
            get { return this.argument; }
        }
    }
}
