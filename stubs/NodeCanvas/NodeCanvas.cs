// Stand-in for NodeCanvas (not its code): a behaviour tree owner whose blackboard holds named
// variables. The trees themselves are scene data and are not run.
using System.Collections.Generic;
using NodeCanvas.Framework;
using UnityEngine;

namespace NodeCanvas.Framework
{
    public class Blackboard
    {
        public Dictionary<string, Variable> variables { get; } = new();
    }

    public class Variable
    {
        public object value { get; private set; }

        public void SetValueBoxed(object newValue) => value = newValue;
    }
}

namespace NodeCanvas.BehaviourTrees
{
    public class BehaviourTree
    {
        public Blackboard blackboard { get; } = new();
    }

    public class BehaviourTreeOwner : MonoBehaviour
    {
        public BehaviourTree behaviour { get; } = new();
    }
}
