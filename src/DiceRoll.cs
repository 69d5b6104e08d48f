using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Система физического броска кубика с поддержкой любого угла падения
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class DiceRoll : MonoBehaviour
{
    [Header("Dice Settings")]
    [SerializeField] private float maxRandomForceValue = 1000f;
    /// <summary>
    /// Upward impulse for every roll. The horizontal force and the torque scale with
    /// maxRandomForceValue instead.
    /// </summary>
    [SerializeField] private float startRollingForce = 15f;
    /// <summary>
    /// One limit for both linear and angular speed; both must be at or below it for the die to
    /// count as still.
    /// </summary>
    [SerializeField] private float stopThreshold = 0.01f;


    [Header("Dice Faces")]
    [SerializeField] private DiceFace[] faces = new DiceFace[6];

    private Rigidbody body;
    private bool isRolling = false;
    private int currentValue = 0;

    // Свойства для доступа к состоянию броска и выпавшему значению
    public bool IsRolling => isRolling;
    /// <summary>
    /// Zero while rolling or after a reset. It is set from the faces only once the die has settled.
    /// </summary>
    public int CurrentValue => currentValue;

    /// <summary>
    /// Событие остановки кубика
    /// </summary>
    public Action<DiceRoll, int> OnDiceStopped;

    /// <summary>
    /// Событие начала броска кубика
    /// </summary>
    public Action<DiceRoll> OnDiceStartedRolling;

    /// <summary>
    /// Faces are set up before ResetDice, which makes the body kinematic so the die stays put until
    /// RollDice.
    /// </summary>
    private void Awake()
    {
        body = GetComponent<Rigidbody>();
        SetupDefaultFaces();
        ResetDice();
    }

    /// <summary>
    /// Настройка граней по умолчанию (стандартный кубик D6)
    /// </summary>
    // ОПИСАНИЕ МЕТОДА:
    // Инициализирует грани кубика со значениями по умолчанию (стандартный шестигранный кубик)
    // PARAMS: Нет параметров
    // RETURNS: Ничего не возвращает (void) - метод настраивает грани кубика в поле faces
    // FLOW:
    // 1. Проверяет инициализацию массива faces и создает новый массив из 6 элементов если он null или имеет неверный размер
    // 2. Если первая грань не инициализирована (localNormal == Vector3.zero), устанавливает стандартные значения:
    //    - Грань 0: локальная нормаль вверх (Vector3.up), значение 1
    //    - Грань 1: локальная нормаль вниз (Vector3.down), значение 6
    //    - Грань 2: локальная нормаль вправо (Vector3.right), значение 4
    //    - Грань 3: локальная нормаль влево (Vector3.left), значение 3
    //    - Грань 4: локальная нормаль вперед (Vector3.forward), значение 5
    //    - Грань 5: локальная нормаль назад (Vector3.back), значение 2
    private void SetupDefaultFaces()
    {
        // An array of the wrong size is replaced completely, dropping any faces set in the
        // inspector.
        if (faces == null || faces.Length != 6)
        {
            faces = new DiceFace[6];
        }

        // Значения на гранях около кубика
        if (faces[0] == null || faces[0].localNormal == Vector3.zero)
        {
            // Defaults apply only when the first face is unset. Opposite faces sum to 7: 1/6, 4/3,
            // 5/2.
            faces[0] = new DiceFace { localNormal = Vector3.up, value = 1 };
            faces[1] = new DiceFace { localNormal = Vector3.down, value = 6 };
            faces[2] = new DiceFace { localNormal = Vector3.right, value = 4 };
            faces[3] = new DiceFace { localNormal = Vector3.left, value = 3 };
            faces[4] = new DiceFace { localNormal = Vector3.forward, value = 5 };
            faces[5] = new DiceFace { localNormal = Vector3.back, value = 2 };
        }
    }

    /// <summary>
    /// Бросок кубика
    /// </summary>
    public void RollDice()
    {
        // A roll already in progress is never restarted.
        if (isRolling) return;

        // Stops the previous wait and zeroes velocities, so every roll starts from rest.
        ResetDice();

        // включение комопонента физики
        body.isKinematic = false;

        // Центральный удар чтобы гарантированно сдвинуло с места
        Vector3 randomForce = new Vector3(
            UnityEngine.Random.Range(-maxRandomForceValue * 0.1f, maxRandomForceValue * 0.1f),
            startRollingForce,
            UnityEngine.Random.Range(-maxRandomForceValue * 0.1f, maxRandomForceValue * 0.1f)
        );

        // Увеличенный крутящий момент для лучшего вращения
        Vector3 randomTorque = new Vector3(
            UnityEngine.Random.Range(-maxRandomForceValue, maxRandomForceValue),
            UnityEngine.Random.Range(-maxRandomForceValue, maxRandomForceValue),
            UnityEngine.Random.Range(-maxRandomForceValue, maxRandomForceValue)
        );

        // With the default 1000, horizontal force is within ±100 per axis, while torque spans
        // ±1000 per axis.
        body.AddForce(randomForce, ForceMode.Impulse);
        body.AddTorque(randomTorque, ForceMode.Impulse);

        isRolling = true;
        currentValue = 0;

        OnDiceStartedRolling?.Invoke(this);
        StartCoroutine(WaitForDiceToStop());
    }

    /// <summary>
    /// Сброс состояния кубика
    /// </summary>
    public void ResetDice()
    {
        // Also cancels a pending WaitForDiceToStop, so OnDiceStopped is never raised for a roll
        // that was reset.
        StopAllCoroutines();

        // Body is still null if this runs before Awake.
        if (body != null)
        {
            body.isKinematic = true;
            body.linearVelocity = Vector3.zero;
            body.angularVelocity = Vector3.zero;
        }

        isRolling = false;
        currentValue = 0;
    }

    /// <summary>
    /// Ожидание остановки кубика
    /// </summary>
    private IEnumerator WaitForDiceToStop()
    {
        // Задержка перед началом проверки - обеспечивает стабильность
        yield return new WaitForSeconds(0.5f);

        // Needs 10 consecutive still samples 0.1 s apart, so a result takes at least 1.5 s
        // including the initial delay. Any movement restarts the count.
        int stationaryFrames = 0;
        while (stationaryFrames < 10)
        {
            if (body.linearVelocity.magnitude <= stopThreshold &&
                body.angularVelocity.magnitude <= stopThreshold)
            {
                stationaryFrames++;
            }
            else
            {
                stationaryFrames = 0;
            }
            yield return new WaitForSeconds(0.1f);
        }

        // The value is read only after the die has settled.
        isRolling = false;
        currentValue = CalculateDiceValue();
        OnDiceStopped?.Invoke(this, currentValue);
    }

    /// <summary>
    /// Определение значения на верхней грани кубика
    /// </summary>
    // ОПИСАНИЕМЕТОДА:
    // Определяет текущее значение на верхней грани кубика (грани, направленной против гравитации)
    // PARAMS: Нет параметров
    // RETURNS: int - возвращает значение верхней грани кубика (1-6) или 1 если ни одна грань не задана
    // FLOW:
    // 1. Инициализирует переменные для поиска грани с максимальным dot product
    // 2. Перебирает все грани кубика в цикле
    // 3. Для каждой грани преобразует локальную нормаль в мировую систему координат
    // 4. Вычисляет dot product между мировой нормалью и Vector3.up
    // 5. Находит грань с максимальным dot product (наиболее направленную вверх)
    // 6. Возвращает значение этой грани
    private int CalculateDiceValue()
    {
        // Starting at negative infinity lets the first non-null face win; if every face is null
        // the result stays 1.
        float bestAlignment = float.NegativeInfinity;
        int topValue = 1;

        // Перебор всех граней и вычисление их выравнивания кверху
        foreach (var face in faces)
        {
            if (face == null) continue;

            // Преобразование локальной нормали в мировые координаты
            Vector3 worldNormal = transform.TransformDirection(face.localNormal.normalized);

            // Вычисление dot product между нормалью и вектором вверх
            // Положительное значение означает грань направлена вверх
            float alignment = Vector3.Dot(worldNormal, Vector3.up);

            // Поиск грани с наибольшим выравниванием
            if (alignment > bestAlignment)
            {
                // The strict comparison keeps the earlier face on a tie, for example a die resting
                // on an edge.
                bestAlignment = alignment;
                topValue = face.value;
            }
        }

        // Возвращение найденной верхней грани или 1 если ни одна грань не задана
        return topValue;
    }

    /// <summary>
    /// Авто-настройка граней (для отладки)
    /// </summary>
    [ContextMenu("Auto Setup Faces")]
    public void AutoSetupFaces()
    {
        // Unlike SetupDefaultFaces, this always overwrites faces set in the inspector.
        faces = new DiceFace[6];

        faces[0] = new DiceFace { localNormal = Vector3.up, value = 1 };
        faces[1] = new DiceFace { localNormal = Vector3.down, value = 6 };
        faces[2] = new DiceFace { localNormal = Vector3.right, value = 4 };
        faces[3] = new DiceFace { localNormal = Vector3.left, value = 3 };
        faces[4] = new DiceFace { localNormal = Vector3.forward, value = 5 };
        faces[5] = new DiceFace { localNormal = Vector3.back, value = 2 };

        Debug.Log("Dice faces auto-configured");
    }


    /// <summary>
    /// Класс для описания грани кубика
    /// </summary>
    [System.Serializable]
    public class DiceFace
    {
        /// <summary>
        /// Normalized when read, so its length doesn't matter; a zero vector gives alignment 0.
        /// </summary>
        public Vector3 localNormal;
        public int value;
    }
}
