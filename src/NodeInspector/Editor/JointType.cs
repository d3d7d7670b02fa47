/*
 * Joint kinds for node connections, pairing a cardinality with an IN or OUT direction; Nan is 0.
 */
using UnityEngine;

namespace NodeInspector.Editor
{
    public enum JointType
    {
        Nan,

        OneToOne_IN,
        OneToMany_IN,
        ManyToOne_IN,

        OneToOne_OUT,
        OneToMany_OUT,
        ManyToOne_Out,
        ManyToMany_IN,
        ManyToMany_OUT,

        OneWay_OUT,
        OneWay_IN
    }

}
