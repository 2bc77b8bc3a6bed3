/*
 * Holds a client's Id and Name, set once by the constructor, and a Colour that can still be
 * changed afterwards.
 */
using System;

namespace IxlaRia.Kernel.Types.Clients
{
    internal class AFClient
    {
        protected internal System.Guid Id { get; private set; }
        protected internal string Name { get; private set; }      
        protected internal Colour.AFColour Colour { get; set; }

        public AFClient(Guid id, string name, Colour.AFColour colour)
        {
            this.Id = id;
            this.Name = name;
            this.Colour = colour;
        }

    }
}
