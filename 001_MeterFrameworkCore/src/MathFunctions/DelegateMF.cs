namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    /// Функция действительного аргумента
    /// </summary>
    /// <param name="val">Аргумент функции</param>
    /// <returns>Результат работы функции</returns>
    public delegate float DelegateMF_1ArgOperation(float val);

    /// <summary>
    /// Функция двух действительных аргументов
    /// </summary>
    /// <param name="arg1">Первый аргумент функции</param>
    /// <param name="arg2">Второй аргумент функции</param>
    /// <returns>Результат работы функции</returns>
    public delegate float DelegateMF_NArgOperation(float arg1, float arg2);
}
