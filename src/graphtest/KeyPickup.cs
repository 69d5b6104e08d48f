/*
 * Adds one key via the ResourcesSystem singleton, then destroys this pickup's GameObject.
 */
using UnityEngine;

namespace graphtest
{
    public class KeyPickup : MonoBehaviour
    {
        public void GiveKeyToPlayer()
        {
            Singleton<ResourcesSystem>.Instance.AddKeys(1);
            Destroy(gameObject); // Уничтожаем объект ключа
        }
    }
}
