/*
 * Creates programs and copies one program's state into another. CreateProgram assigns a fresh
 * UniqueId. Both cloning methods go through CloneTo, which copies identity, colors, parameters,
 * flags, layers and targets, and only CreateClonedProgram also copies Id. Equals compares just the
 * effect and the four colors.
 */
using System;

namespace JaldaLin
{
    public static class ProgramFactory
    {
        public static IProgram CreateProgram()
        {
            ProgramEntity program = new ProgramEntity { UniqueId = Guid.NewGuid() };
            return program;
        }

        public static IProgram CreateClonedLastProgram(IProgram program)
        {
            var newProgram = new LastProgramEntity();
            CloneTo(program, newProgram);
            return newProgram;
        }

        public static IProgram CreateClonedProgram(IProgram program, bool forEdit = false)
        {
            var newProgram = new ProgramEntity();
            CloneTo(program, newProgram, forEdit);
            newProgram.Id = program.Id;
            return newProgram;
        }

        /// <summary>
        /// Only EffectId and the four colors are compared, each with Equals; name, parameters,
        /// layers and targets are ignored.
        /// </summary>
        public static bool Equals(IProgram p1, IProgram p2)
        {
            if (!p1.EffectId.Equals(p2.EffectId)) return false;
            if (!p1.GetColor(0).Equals(p2.GetColor(0))) return false;
            if (!p1.GetColor(1).Equals(p2.GetColor(1))) return false;
            if (!p1.GetColor(2).Equals(p2.GetColor(2))) return false;
            if (!p1.GetColor(3).Equals(p2.GetColor(3))) return false;

            return true;
        }

        public static void CloneTo(IProgram source, IProgram result, bool forEdit = false)
        {
            result.UniqueId = source.UniqueId;
            result.IsTile = source.IsTile;
            result.Name = source.Name;
            result.EffectId = source.EffectId;

            var c0 = source.GetColor(0);
            var c1 = source.GetColor(1);
            var c2 = source.GetColor(2);
            var c3 = source.GetColor(3);

            // Each color is wrapped in a new TrueColor built from the source color, so the result
            // holds its own color objects.
            result.SetColor(new TrueColor(c0), 0);
            result.SetColor(new TrueColor(c1), 1);
            result.SetColor(new TrueColor(c2), 2);
            result.SetColor(new TrueColor(c3), 3);

            foreach (int key in ProgramParam.KEYS)
            {
                result.SetParam(key, source.GetParam(key));
            }

            result.FunctionType = source.FunctionType;
            result.Flash = source.Flash;
            result.SelectiveMask = source.SelectiveMask;
            result.IsOpenedFromTEM = source.IsOpenedFromTEM;

            // The result's list is emptied and refilled, so the two programs keep separate lists
            // that hold the same layer objects.
            result.Layers.Clear();
            result.Layers.AddRange(source.Layers);

            // Targets are added on top of any the result already has, and a null source list adds
            // none.
            if (source.TargetList != null)
            {
                foreach (ITarget target in source.TargetList) result.AddTarget(target);
            }

            // With forEdit, the layers that DataService returns for the source program are marked
            // Modified.
            if (forEdit)
            {
                foreach (ILayer layer in DataService.Instance.GetProgramLayers(source))
                {
                    layer.State = LayerState.Modified;
                }
            }
        }
    }
}
