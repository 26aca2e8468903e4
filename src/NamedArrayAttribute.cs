/*
 * Property attribute that stores the enum Type passed to its constructor in TargetEnum.
 */
using System;
using UnityEngine;

namespace LORNEREX
{
    public class NamedArrayAttribute : PropertyAttribute
    {
        public Type TargetEnum;
        public NamedArrayAttribute(Type TargetEnum )
        {
            this.TargetEnum = TargetEnum;
        }
    }

}
