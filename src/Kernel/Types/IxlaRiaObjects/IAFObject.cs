/*
 * Contract for objects tied to a Rhino ModelComponent and an IAFRecord; UpdateComponent takes the
 * old and new components and returns a bool.
 */
using IxlaRia.Kernel.Types.Records;
using Rhino.DocObjects;
using System;

namespace IxlaRia.Kernel.Types.IxlaRiaObjects
{
    public interface IAFObject
    {
        Guid Id { get; }
        ModelComponent Component { get; }
        IAFRecord AFRecord { get; }
        bool UpdateComponent(ModelComponent oldComponent, ModelComponent newComponent);
    }
}
