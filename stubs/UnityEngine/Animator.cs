// Stand-in of the Unity engine: Animator with parameters, a controller of states and transitions,
// StateMachineBehaviours, animation events, layer weights and IK. The controller's AddState,
// AddTransition, AddAnyStateTransition, AddCondition and AddEvent stand in for the editor.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorConditionMode { If, IfNot, Greater, Less, Equals, NotEqual }

    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }

    public struct AnimatorStateInfo
    {
        public float length;
    }

    public class RuntimeAnimatorController : Object
    {
        /// <summary>When set, OnAnimatorIK is sent to the Animator's scripts every frame.</summary>
        public bool ikPass;
        public readonly List<AnimatorState> states = new List<AnimatorState>();
        internal readonly List<AnimatorStateTransition> anyStateTransitions = new List<AnimatorStateTransition>();

        /// <summary>The first state added is the default state.</summary>
        public AnimatorState AddState(string name, float length, params StateMachineBehaviour[] behaviours)
        {
            var state = new AnimatorState { name = name, length = length };
            state.behaviours.AddRange(behaviours);
            states.Add(state);
            return state;
        }

        public AnimatorStateTransition AddAnyStateTransition(AnimatorState destination)
        {
            var t = new AnimatorStateTransition { destinationState = destination };
            anyStateTransitions.Add(t);
            return t;
        }
    }

    public class AnimatorState
    {
        public string name;
        public float length;
        /// <summary>A looping state fires its events once every length; otherwise only once.</summary>
        public bool loop = true;
        internal readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        internal readonly List<AnimatorStateTransition> transitions = new List<AnimatorStateTransition>();
        /// <summary>
        /// Events carry at most an int; Unity's AnimationEvent can also carry a float, a string and
        /// an object.
        /// </summary>
        internal readonly List<(float time, string function, int? arg)> events = new List<(float, string, int?)>();

        /// <summary>exitTime is in state lengths; without it only the conditions count.</summary>
        public AnimatorStateTransition AddTransition(AnimatorState destination, float? exitTime = null)
        {
            var t = new AnimatorStateTransition { destinationState = destination, hasExitTime = exitTime.HasValue, exitTime = exitTime ?? 0 };
            transitions.Add(t);
            return t;
        }

        /// <summary>An event at a time in seconds, sent to the Animator's GameObject like SendMessage.</summary>
        public void AddEvent(float time, string functionName, int? intParameter = null) => events.Add((time, functionName, intParameter));
    }

    public class AnimatorStateTransition
    {
        public AnimatorState destinationState;
        public bool hasExitTime;
        public float exitTime;
        public bool canTransitionToSelf = true;
        internal readonly List<(AnimatorConditionMode mode, float threshold, string parameter)> conditions = new List<(AnimatorConditionMode, float, string)>();

        public AnimatorStateTransition AddCondition(AnimatorConditionMode mode, float threshold, string parameter)
        {
            conditions.Add((mode, threshold, parameter));
            return this;
        }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        /// <summary>Host: told of every trigger set on any Animator.</summary>
        public static event Action<Animator, string> triggerSet;

        private RuntimeAnimatorController controller;
        private Dictionary<string, float> parameters = new Dictionary<string, float>();
        private HashSet<string> triggers = new HashSet<string>();
        private Dictionary<AnimatorState, List<StateMachineBehaviour>> behaviours = new Dictionary<AnimatorState, List<StateMachineBehaviour>>();
        private Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        private Dictionary<AvatarIKGoal, (float posWeight, float rotWeight, Vector3 pos, Quaternion rot)> ik = new Dictionary<AvatarIKGoal, (float, float, Vector3, Quaternion)>();
        private AnimatorState current;
        private float stateTime;
        public float speed = 1;
        public float lookAtWeight { get; private set; }
        public Vector3 lookAtPosition { get; private set; }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set
            {
                controller = value;
                current = null;
                behaviours = new Dictionary<AnimatorState, List<StateMachineBehaviour>>();
                if (value != null)
                    foreach (var s in value.states)
                        behaviours[s] = s.behaviours.Select(b => Instantiate(b)).ToList();
            }
        }

        /// <summary>The state playing now, by name (null before the first frame).</summary>
        public string currentStateName => current?.name;

        internal override void OnCloned()
        {
            parameters = new Dictionary<string, float>(parameters);
            triggers = new HashSet<string>(triggers);
            layerWeights = new Dictionary<int, float>(layerWeights);
            ik = new Dictionary<AvatarIKGoal, (float, float, Vector3, Quaternion)>(ik);
            runtimeAnimatorController = controller;
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour =>
            behaviours.Values.SelectMany(b => b).OfType<T>().FirstOrDefault();

        /// <summary>
        /// Any name is stored and an unset one reads 0; Unity warns about a parameter its
        /// controller does not define and does not store it.
        /// </summary>
        private float Get(string name) => parameters.TryGetValue(name, out var v) ? v : 0;
        public bool GetBool(string name) => Get(name) != 0;
        public float GetFloat(string name) => Get(name);
        public int GetInteger(string name) => (int)Get(name);
        public void SetBool(string name, bool value) => parameters[name] = value ? 1 : 0;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;

        public void SetTrigger(string name)
        {
            parameters[name] = 1;
            triggers.Add(name);
            triggerSet?.Invoke(this, name);
        }

        public void ResetTrigger(string name) => parameters[name] = 0;

        public float GetLayerWeight(int layerIndex) => layerWeights.TryGetValue(layerIndex, out var w) ? w : layerIndex == 0 ? 1 : 0;
        public void SetLayerWeight(int layerIndex, float weight) => layerWeights[layerIndex] = weight;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // Only length is filled and layerIndex is ignored; Unity's state info also holds
            // normalized time, name hashes and more.
            var state = current ?? controller?.states.FirstOrDefault();
            return new AnimatorStateInfo { length = state?.length ?? 0 };
        }

        public void SetLookAtWeight(float weight) => lookAtWeight = weight;
        public void SetLookAtPosition(Vector3 lookAtPosition) => this.lookAtPosition = lookAtPosition;
        private (float posWeight, float rotWeight, Vector3 pos, Quaternion rot) IK(AvatarIKGoal goal) => ik.TryGetValue(goal, out var v) ? v : (0, 0, Vector3.zero, Quaternion.identity);
        public float GetIKPositionWeight(AvatarIKGoal goal) => IK(goal).posWeight;
        public float GetIKRotationWeight(AvatarIKGoal goal) => IK(goal).rotWeight;
        public Vector3 GetIKPosition(AvatarIKGoal goal) => IK(goal).pos;
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) => ik[goal] = IK(goal) with { posWeight = value };
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) => ik[goal] = IK(goal) with { rotWeight = value };
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) => ik[goal] = IK(goal) with { pos = goalPosition };
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) => ik[goal] = IK(goal) with { rot = goalRotation };

        /// <summary>One frame: events, then a transition (exit, enter) or the state's update, then IK.</summary>
        internal void Step(float deltaTime)
        {
            // Only one layer of states runs; layer weights are stored but blend nothing, unlike
            // Unity's layered controllers.
            if (controller == null || controller.states.Count == 0) return;
            if (current == null) Enter(controller.states[0]);
            else
            {
                float before = stateTime;
                stateTime += deltaTime * speed;
                FireEvents(before, stateTime);
                var t = FindTransition();
                if (t != null && this)
                {
                    foreach (var c in t.conditions.Where(c => triggers.Contains(c.parameter))) parameters[c.parameter] = 0;
                    foreach (var b in behaviours[current]) b.OnStateExit(this, GetCurrentAnimatorStateInfo(0), 0);
                    // The switch happens within one frame with no blend; in Unity a transition
                    // lasts its duration, with enter called when it starts and exit when it ends.
                    Enter(t.destinationState);
                }
                else if (this) Update();
            }
            // OnAnimatorIK is sent once, with layer 0; Unity calls it for each layer whose IK pass
            // is enabled.
            if (controller.ikPass && this) SendMessage("OnAnimatorIK", 0);
        }

        private void Enter(AnimatorState state)
        {
            current = state;
            stateTime = 0;
            foreach (var b in behaviours[state]) b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
            Update();
        }

        private void Update()
        {
            foreach (var b in behaviours[current]) b.OnStateUpdate(this, GetCurrentAnimatorStateInfo(0), 0);
        }

        private void FireEvents(float before, float now)
        {
            float length = current.length;
            foreach (var e in current.events.ToList())
            {
                double k = length > 0 && current.loop ? Math.Floor((now - e.time) / length) : 0;
                double at = e.time + k * length;
                if (now >= e.time && at > before && at <= now) SendMessage(e.function, e.arg);
            }
        }

        private AnimatorStateTransition FindTransition()
        {
            foreach (var t in controller.anyStateTransitions)
                if ((t.canTransitionToSelf || t.destinationState != current) && Holds(t)) return t;
            foreach (var t in current.transitions)
                if (Holds(t)) return t;
            return null;
        }

        private bool Holds(AnimatorStateTransition t)
        {
            if (t.hasExitTime && (current.length <= 0 ? 1 : stateTime / current.length) < t.exitTime) return false;
            if (!t.hasExitTime && t.conditions.Count == 0) return false;
            return t.conditions.All(c =>
            {
                float v = Get(c.parameter);
                switch (c.mode)
                {
                    case AnimatorConditionMode.If: return v != 0;
                    case AnimatorConditionMode.IfNot: return v == 0;
                    case AnimatorConditionMode.Greater: return v > c.threshold;
                    case AnimatorConditionMode.Less: return v < c.threshold;
                    case AnimatorConditionMode.Equals: return v == c.threshold;
                    default: return v != c.threshold;
                }
            });
        }
    }
}
