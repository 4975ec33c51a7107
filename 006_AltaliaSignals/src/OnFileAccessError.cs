/*
 * Declares two callback delegate types, one taking an Exception and one taking a byte list.
 */
using System;
using System.Collections.Generic;

namespace Altalia.Signals;

public delegate void delegOnFileAccessError(Exception ex);
public delegate void delegOnNeedAdditionalInfoForHeader(List<byte> exInfo);
