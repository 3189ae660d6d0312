using System;
using System.Collections.Generic;
using System.Windows;

namespace libAdaptiveUIWPF.Controllers
{
    /// <summary>
    /// Singleton that animates every registered element and reports a single finish event for the
    /// whole batch.
    /// </summary>
    class AnimationController
    {
        static AnimationController _singleton = new AnimationController();
        bool _animating;
        bool _blockFinishEvent;
        HashSet<ICVAnimatable> _elementsToAnimate = new HashSet<ICVAnimatable>();

        private AnimationController()
        {
        }     

        public static AnimationController Instance
        {
            get { return _singleton; }
        }

        #region public properties

        public event EventHandler<EventArgs> OnAnimationFinished;

        /// <summary>
        /// states wether an animation is running
        /// </summary>
        public bool AnimationIsRunning
        {
            get { return _animating;  }
            set 
            {
                //animation has finished
                bool finished = _animating && !value;
                _animating = value;
                if (!_blockFinishEvent)
                {
                    if (finished)
                    {
                        if (OnAnimationFinished != null)
                        {
                            OnAnimationFinished(this, new EventArgs());
                        }
                    }
                }                              
            }
        }
        #endregion

        #region public helper methods

        public void RegisterForAnimation(ICVAnimatable widget)
        {
            _elementsToAnimate.Add(widget);
        }      

        /// <summary>
        /// Animates all registered elements. Every element but the last is started and stopped at
        /// once while the finish event is blocked, so only the last one's finish can raise it.
        /// </summary>
        public void DoAnimation()
        {
            //stops the animation \ animation completed event from firing till the last animation has finished
            _blockFinishEvent = true;

            int count = 0;
            foreach (ICVAnimatable c in _elementsToAnimate)
            {
                count++;
                //finish the animation by doing it on the last one
                if (count == _elementsToAnimate.Count )
                {
                    // The set is cleared before the final Animate, and the loop breaks right
                    // after, so the cleared set is never enumerated again.
                    _elementsToAnimate.Clear();
                    _blockFinishEvent = false;
                    c.Animate();
                    break;
                }       
        
                //stop it one by one
                else
                {
                    c.Animate();
                    c.StopAnimation();
                }
            }

            _blockFinishEvent = false;
            /*
             * this conditinal deals with any situation in which there are no animatable controls 
             * but there is a bound element in the ui. Then to acuratly lay this element's content out
             * we must perform a full layout
             */
            if (!AnimationIsRunning)
            {
                if (count == 0)
                {
                    if (OnAnimationFinished != null)
                    {
                        LayoutController.Instance.OnLayout += LayoutController_OnLayout;
                    }
                }
            }
        }

        public void StopAllAnimations()
        {
            foreach (ICVAnimatable c in _elementsToAnimate)
            {
                c.StopAnimation();
            }
        }

        #endregion

        /// <summary>
        /// One-shot handler: it unsubscribes before raising, so each deferral fires only once.
        /// </summary>
        void LayoutController_OnLayout(object sender, EventArgs e)
        {
            LayoutController.Instance.OnLayout -= LayoutController_OnLayout;
            OnAnimationFinished(this, new EventArgs());
        }
    }
}
