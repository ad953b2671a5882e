using System;

namespace IXVEVO.SecurityDashboard.Sdk.Services._Emulator
{
    /// <summary>Assembly attribute that tags which class that extends IModuleEmulator that represents an Emulator available to the Host Console.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class ModuleEmulatorAttribute : Attribute
    {
        /// <summary>Full -qualified type name of class that extends IModuleEmulator. Declared in Module Assembly.</summary>
        public Type ModuleEmulatorType { get; }

        /// <summary>
        /// The type is stored as given; nothing here checks that it implements IModuleEmulator.
        /// </summary>
        public ModuleEmulatorAttribute(Type moduleEmulatorType)
        {
            this.ModuleEmulatorType = moduleEmulatorType;
        }
    }
}
