/*
 * Leaf node that succeeds when a draw from Random.Range(0, 1) is below the given probability and
 * fails otherwise, and it never reports Running; a probability of 0.25 succeeds about a quarter of
 * the time.
 */
using UnityEngine;

namespace Framework
{
    public class RandomProbability<T> : Behavior<T>
    {
        private float _successProbability;

        public RandomProbability(float successProbability)
        {
            _successProbability = successProbability;
        }

        public override TaskStatus Update(T context)
        {
            if (Random.Range(0f, 1f) < _successProbability)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
