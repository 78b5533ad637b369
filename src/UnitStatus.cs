/*
 * Holds a unit's mutable battle state: the current State, HP, countdowns, side, area flags and
 * health effects. State is kept in a UniRx BehaviorSubject so other code can subscribe to
 * transitions. Every To method is a plain assignment through the state setter, so each one
 * notifies subscribers.
 */
using System;
using UnityEngine;
using UniRx;

public partial class Unit
{
	[Serializable]
	public partial class Status
	{
		public enum State
		{
			Idle,
			Attack,
			SkillEmit,
			WillStun,
			Stun,
			WillRetreat,
			Retreat,
            FakeIdle,
            WillIdle,
		}
        /// <summary>
        /// Starts at Idle, and a BehaviorSubject gives its current value to each new subscriber at
        /// once.
        /// </summary>
        private UniRx.BehaviorSubject<State> stateSubject = new UniRx.BehaviorSubject<State>(State.Idle);
        public State state { 
            get { return stateSubject.Value; }
            // Every assignment is pushed to subscribers, even when the value is unchanged, and
            // mirrored into _stateForDebug so the Inspector shows it.
            set { stateSubject.OnNext(value); _stateForDebug = value; }
        }
        public IObservable<State> StateAsObservable(){
            return stateSubject;
        }
        [SerializeField]
        private State _stateForDebug;

        public bool isAttack {    get{ return state.IsAttack();   }}
        public bool isWillStun {  get{ return state.IsWillStun(); }}
        public bool isStun {      get{ return state.IsStun();     }}
        public bool isNotStun {   get{ return state.IsNotStun();  }}
        public bool isRetreat {   get{ return state.IsRetreat();  }}
        public bool isWillRetreat{get{ return state.IsWillRetreat();}}
        public bool isIdle { get{ return state.IsIdle(); }}
        public bool isNotIdle {   get{ return state.IsNotIdle();  }}
        public bool isSkillEmit { get{ return state.IsSkillEmit(); }}
        public bool IsWillIdle {   get{ return state.IsWillIdle();  }}

        public void ToIdle(){state = State.Idle;}
        public void ToAttack(){state = State.Attack;}
        public void ToSkillEmit(){state = State.SkillEmit;}
        public void ToWillStun(){state = State.WillStun;}
        public void ToStun(){state = State.Stun;}
        public void ToWillRetreat(){state = State.WillRetreat;}
        public void ToRetreat(){state = State.Retreat;}
        public void ToFakeIdle(){state = State.FakeIdle;}
        public void ToWillIdle(){state = State.WillIdle;}


		public int hp;
		public int skillRemainTurn;
        public int respawnRemainTurn;
		public Battle.Side side;

		public bool isSkillStandby;
		public bool isStayOwnDefenceArea;
		public bool isStayAntiDefenceArea;

		/// <summary>
		/// Read by the buffered stat properties on Unit and by the two checks below.
		/// </summary>
		public UnitHealth[] healths;
        
        /// <summary>
        /// True whenever GetBuffers returns any array, including an empty one; only null counts as
        /// none.
        /// </summary>
        public bool hasBuffers{ get {
            UnitHealth[] ret = UnitHealth.GetBuffers(healths);
            return !(ret == null);
        }}
        /// <summary>
        /// Same rule as hasBuffers, applied to GetAilments.
        /// </summary>
        public bool hasAilment{ get {
            UnitHealth[] ret = UnitHealth.GetAilments(healths);
            return !(ret == null);
        }}
    }
}
