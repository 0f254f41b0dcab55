/*
 * Declares an empty AutoRunner type in ObviRio deriving from _Log<AutoRunner>.
 */
using UnityEngine;
using DorvaDex;

namespace ObviRio
{
    public class AutoRunner : _Log<AutoRunner>
    {
    }
}
