using System;

namespace JaldaLin
{
    /// <summary>
    /// Makes the targets that commands are sent to and that the targets tab keeps.
    /// </summary>
    public static partial class TargetFactory
    {
        public static ITarget Create()
        {
            return new Target { UniqueId = Guid.NewGuid() };
        }

        public static ITarget Create(long uuid)
        {
            var target = Create();
            target.Type = TargetTypes.Uuid;
            target.LightUuid = uuid;
            return target;
        }

        public static ITarget Create(TargetTypes type)
        {
            var target = Create();
            target.Type = type;
            return target;
        }

        public static ITarget Create(TargetTypes type, int value)
        {
            var target = Create(type);
            if (type == TargetTypes.Product) target.ProdId = value;
            else target.SetAddress = value;
            return target;
        }

        public static ITarget CreateForProduct(int prodId, string name)
        {
            var target = Create(TargetTypes.Product, prodId);
            target.Name = name;
            return target;
        }

        public static ITarget GetTarget(int control, string info)
        {
            var target = Create(TargetTypes.TappingWithInfo);
            target.TappingControl = control;
            target.TappingInfoString = info;
            return target;
        }
    }
}
