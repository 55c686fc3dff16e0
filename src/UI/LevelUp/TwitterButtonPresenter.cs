using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using GARRINO.Common;
using GARRINO.Core;

namespace GARRINO.UI.LevelUp
{
}
