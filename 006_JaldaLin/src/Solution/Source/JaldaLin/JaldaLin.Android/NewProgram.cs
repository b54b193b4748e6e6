/*
 * Pairs a program with the scene targets that go with it.
 */
using System.Collections.Generic;

namespace JaldaLin
{
    public class NewProgram
    {
        public IProgram Program;
        public IEnumerable<SceneTarget> SceneTargets;
    }
}
